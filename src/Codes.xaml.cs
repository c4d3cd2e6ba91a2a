/*
 * Keeps a list of codes in a file whose path comes from the parent MainWindow. Each time the page
 * becomes visible, LoadCodes clears the ListView and refills it from that file. Adding a code
 * through the on-screen keyboard or deleting the selected row changes only the ListView and
 * highlights the save button. btn_aport_Click writes the whole list back to the file and then
 * reloads it.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using obmeno.PaL;
using obmeno.WPF.OBMENO_Button;
using OBMENOTastatur;

namespace SyroRel
{
  public class LVI_Code
  {
    public string CodeName { get; set; }
    public LVI_Code() { }
    public LVI_Code(string _CodeName) { this.CodeName = _CodeName; }
  }
  public partial class Codes : Page
  {
    #region: Felder :
    private CL_obmenoCodeCollection m_clCodes = new CL_obmenoCodeCollection();
    private MainWindow m_clParentPage = null;
    /// <summary>
    /// Holds the last non-null selection, which is what delete removes; deselecting only disables
    /// the delete button.
    /// </summary>
    private LVI_Code m_SelectedItem = null;
    #endregion

    #region Konstruktor :
    public Codes(MainWindow clParentPage)
    {
      InitializeComponent();
      this.m_clParentPage = clParentPage;
    }
    #endregion

    #region Ereignisse :
    private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if ((bool)e.NewValue)
      {
        LoadCodes();
        this.lbl_Speicherort.Text = "Speicherort: " + this.m_clParentPage.m_Path_Codes;
        this.btn_aport.SetIsSelected(false);
        this.btn_delete.IsEnabled = false;
      }
      // Runs whether the page is being shown or hidden.
      this.BringIntoView();
    }

    private void LV_Code_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      LVI_Code Lvi_Item = (LVI_Code)((ListView)sender).SelectedItem;
      if (Lvi_Item != null)
      {
        this.m_SelectedItem = Lvi_Item;
        this.btn_delete.IsEnabled = true;
      }
      else
      {
        this.btn_delete.IsEnabled = false;
      }
    }

    private void btn_delete_Click(object sender, RoutedEventArgs e)
    {
      this.LV_Code.Items.Remove(this.m_SelectedItem);
      // The highlighted save button marks changes that are not yet written to the file.
      this.btn_aport.SetIsSelected(true);
    }

    private void btn_aport_Click(object sender, RoutedEventArgs e)
    {
      CL_obmenoCodeCollection SaveCodes = new CL_obmenoCodeCollection();
      // Keys are list positions "0", "1", …, so the saved order follows the ListView order.
      int i = 0;
      foreach (LVI_Code item in this.LV_Code.Items)
      {
        CL_obmenoCode clc = new CL_obmenoCode(item.CodeName);
        SaveCodes.DGMEntries.Add(i.ToString(), clc);
        i++;
      }
      // The highlight clears only when the save succeeds, but the list is reloaded from the file
      // either way.
      if (SaveCodes.SaveCodeTableToFile(this.m_clParentPage.m_Path_Codes))
        this.btn_aport.SetIsSelected(false);
      LoadCodes();
    }

    private void btn_new_Click(object sender, RoutedEventArgs e)
    {
      this.btn_new.SetIsSelected(true);
      // An off-screen WinForms TextBox receives the text typed on the keyboard dialog.
      System.Windows.Forms.TextBox txt_input = new System.Windows.Forms.TextBox();
      using (TastaturAlpha ta = new TastaturAlpha(txt_input))
      {
        ta.ShowDialog();
        if (ta.DialogResult == System.Windows.Forms.DialogResult.OK)
        {
          if (!string.IsNullOrEmpty(txt_input.Text))
          {
            foreach (LVI_Code Lvi_in_list in this.LV_Code.Items)
            {
              // The comparison is exact and case-sensitive; a duplicate leaves the list unchanged.
              if (Lvi_in_list.CodeName == txt_input.Text)
              {
                this.btn_new.SetIsSelected(false);
                return;
              }
            }
            
            // Clearing and then setting the selection raises SelectionChanged for the new last
            // row, which enables delete.
            this.LV_Code.SelectedIndex = -1;
            this.LV_Code.Items.Add(new LVI_Code() { CodeName = txt_input.Text });
            this.LV_Code.SelectedIndex = this.LV_Code.Items.Count -1;
            this.btn_aport.SetIsSelected(true);
          }
        }
      }
      this.btn_new.SetIsSelected(false);
    }
    #endregion

    #region Methoden :
    private void LoadCodes()
    {
        this.LV_Code.Items.Clear();
      // If the file is missing, the list stays empty.
      if (File.Exists(this.m_clParentPage.m_Path_Codes) == false)
        return;
      this.m_clCodes.LoadCodeTableFromFile(this.m_clParentPage.m_Path_Codes);
      if (this.m_clCodes != null)
      {
        foreach (KeyValuePair<string, CL_obmenoCode> KVP in this.m_clCodes.DGMEntries)
        {
          this.LV_Code.Items.Add(new LVI_Code() { CodeName = KVP.Value.Code });
        }
      }
    }
    #endregion
  }
}
