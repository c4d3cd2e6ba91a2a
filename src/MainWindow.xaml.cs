using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SyroRel
{
  public partial class MainWindow : Window
  {
    #region Felder :
    /// <summary>
    /// The user symbol folder: the setting USERSYMBOLPATH, else a folder beside the program.
    /// </summary>
    public string m_csUserSymbolPath;
    // Picture and symbol folders, relative to the user symbol folder.
    public string m_csFolderName_Line_Pic = Path.Combine("LINES", "Pics");
    public string m_csFolderName_Point_Pic = Path.Combine("POINTS", "Pics");
    public string m_csFolderName_Point_Symbols = Path.Combine("POINTS", "Symbols");
    // The tables lie in the user symbol folder itself, since they store paths relative to it.
    public string m_Path_Codes;
    public string m_Path_Lines;
    public string m_Path_Points;
    public string m_Path_LinesPic;
    public string m_Path_PointsPic;
    public string m_Path_PointsSymbol;
    /// <summary>
    /// Staged files wait here until they are saved; the pages delete it whole.
    /// </summary>
    public string m_csTempFolder = Path.Combine(Path.GetTempPath(), "SyroRel");
    /// <summary>
    /// Where the file chooser opens.
    /// </summary>
    public string m_WorkingPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    #endregion

    #region Konstruktor :
    public MainWindow()
    {
      InitializeComponent();
      this.m_csUserSymbolPath = Environment.GetEnvironmentVariable("USERSYMBOLPATH");
      if (string.IsNullOrEmpty(this.m_csUserSymbolPath))
        this.m_csUserSymbolPath = Path.Combine(AppContext.BaseDirectory, "UserSymbols");
      this.m_Path_Codes = Path.Combine(this.m_csUserSymbolPath, "Codes.xml");
      this.m_Path_Lines = Path.Combine(this.m_csUserSymbolPath, "Lines.xml");
      this.m_Path_Points = Path.Combine(this.m_csUserSymbolPath, "Points.xml");
      this.m_Path_LinesPic = Path.Combine(this.m_csUserSymbolPath, this.m_csFolderName_Line_Pic);
      this.m_Path_PointsPic = Path.Combine(this.m_csUserSymbolPath, this.m_csFolderName_Point_Pic);
      this.m_Path_PointsSymbol = Path.Combine(this.m_csUserSymbolPath, this.m_csFolderName_Point_Symbols);

      this.frame_Codes.Content = new Codes(this);
      this.frame_Lines.Content = new Lines(this);
      this.frame_Points.Content = new Points(this);
    }
    #endregion

    #region Ereignisse :
    /// <summary>
    /// Shows what the button's Tag names (the menu or a page's frame) and hides the others.
    /// </summary>
    private void btn_Show_Click(object sender, RoutedEventArgs e)
    {
      UIElement shown = (UIElement)((Button)sender).Tag;
      foreach (UIElement element in new UIElement[] { this.panel_Menu, this.frame_Codes, this.frame_Lines, this.frame_Points })
        element.Visibility = element == shown ? Visibility.Visible : Visibility.Collapsed;
      this.btn_Zurück.Visibility = shown == this.panel_Menu ? Visibility.Collapsed : Visibility.Visible;
    }
    #endregion
  }
}
