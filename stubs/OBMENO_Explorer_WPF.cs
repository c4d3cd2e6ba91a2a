// Stand-in for the maker's library OBMENO_Explorer_WPF, which is not available here: the file
// chooser, handed on to WPF's own open-file dialog.
using System.IO;
using Microsoft.Win32;

namespace OBMENO_Explorer_WPF
{
  public enum DialogType { Open, Load }

  public class Transfer
  {
    public DialogType LoadSave { get; set; }
    public string Title { get; set; }
    public bool AddExtension { get; set; }
    public string DefaultExt { get; set; }
    public string InitialDirectory { get; set; }
    /// <summary>
    /// The chosen file's bare name.
    /// </summary>
    public string FileName { get; set; }
    /// <summary>
    /// Pairs of "description|patterns"; the patterns may be separated by ", " as well as by ";".
    /// </summary>
    public string Filter { get; set; }
    public bool PreviewWindow { get; set; }
    public bool? DialogResult { get; private set; }
    /// <summary>
    /// The chosen file's full path.
    /// </summary>
    public string FileComplete { get; private set; }
    /// <summary>
    /// The chosen file's folder.
    /// </summary>
    public string FileDirectory { get; private set; }

    public bool? ShowDialog()
    {
      string[] filter = this.Filter.Split('|');
      for (int i = 1; i < filter.Length; i += 2)
        filter[i] = filter[i].Replace(", ", ";");

      OpenFileDialog dialog = new OpenFileDialog()
      {
        Title = this.Title,
        AddExtension = this.AddExtension,
        DefaultExt = this.DefaultExt,
        InitialDirectory = this.InitialDirectory,
        FileName = this.FileName,
        Filter = string.Join("|", filter),
      };
      this.DialogResult = dialog.ShowDialog();
      if (this.DialogResult == true)
      {
        this.FileComplete = dialog.FileName;
        this.FileDirectory = Path.GetDirectoryName(dialog.FileName);
        this.FileName = Path.GetFileName(dialog.FileName);
      }
      return this.DialogResult;
    }
  }
}
