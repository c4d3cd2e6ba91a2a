// Stand-in for the maker's library OBMENOMessageBoxen, which is not available here: a modal
// message at a given place and size.
using System.Drawing;
using System.Windows.Forms;

namespace OBMENOMessageBoxen
{
  public enum MsgTitle { Hinweis }

  public enum ButLayout { Ok, Ohne_Buttons }

  public class ObmenoMessageBox : Form
  {
    public ObmenoMessageBox(MsgTitle title, ButLayout layout, string text, Point location, Size size)
    {
      this.Text = title.ToString();
      this.StartPosition = FormStartPosition.Manual;
      this.Location = location;
      this.Size = size;
      this.Controls.Add(new Label() { Text = text, Dock = DockStyle.Fill, Font = new Font(this.Font.FontFamily, 16) });
      if (layout == ButLayout.Ok)
      {
        Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Height = 60 };
        this.Controls.Add(ok);
        this.AcceptButton = ok;
      }
    }
  }
}
