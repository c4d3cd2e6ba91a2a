/*
 * A WPF page lists the line symbols read from a line table file and lets the user add, edit and
 * delete them through an input panel that opens below the list. btn_aport has three jobs: in new
 * mode it confirms the new entry, in edit mode it confirms the changes, and otherwise, while
 * marked, it saves everything. m_clItem is the working copy that the input handlers change.
 * m_clSelectedItem is the list entry, and m_clItem_ToCheck is a snapshot that exists only during
 * edit mode. A chosen picture is first copied into a temp folder by SavePicToTemp and queued in
 * m_csDicToCopy, and picture deletions are queued in m_csListToDel; SavePic applies both queues
 * when saving. Showing the page reloads the list and clears the queues, and hiding it deletes the
 * temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using OBMENO_Explorer_WPF;
using OBMENOMessageBoxen;
using obmeno.PaL;
using obmeno.WPF.OBMENO_Button;

namespace SyroRel
{
    /// <summary>
    /// Interaktionslogik für Lines.xaml
    /// </summary>
    public partial class Lines : Page
    {

        #region Fields

        /// <summary>
        /// Filled from the line table file by LoadLines, which reads its entries through
        /// UserSymbolTable.Entries and copies them into m_ListItems.
        /// </summary>
        private CL_obmenoLineSymbolCollection m_clLines = new CL_obmenoLineSymbolCollection();

        /// <summary>
        /// List view item that adds LV_LineType, a display pattern that SetLineType derives from
        /// Linetype.
        /// </summary>
        public class LVI_Line : CL_obmenoLineSymbol
        {
            public string LV_LineType
            {
                get;
                set;
            }

            /// <summary>
            /// Builds a field-by-field copy. Edit mode uses it for both the snapshot and the
            /// working copy, and saving uses it to turn list items into table entries. Colour is
            /// carried by assigning gtcColor.Argb, not by assigning gtcColor itself.
            /// </summary>
            public LVI_Line CloneLVI()
            {
                LVI_Line _clReturn = new LVI_Line();

                _clReturn.Code = base.Code;
                _clReturn.Layername = base.Layername;
                _clReturn.gtcColor.Argb = base.gtcColor.Argb;
                _clReturn.Colorname = base.Colorname;
                _clReturn.Linetype = base.Linetype;
                _clReturn.LV_LineType = this.LV_LineType;
                _clReturn.PathRelative_Pic = base.PathRelative_Pic;
                _clReturn.Symbol = base.Symbol;
                _clReturn.Width = base.Width;

                return _clReturn;
            }

        }

        /// <summary>
        /// Supplies the file and folder paths, the temp folder and the back button, which is
        /// disabled while the input panel is open.
        /// </summary>
        MainWindow m_clParentPage = null;
        /// <summary>
        /// The list entry that edit and delete act on; an edit confirmed with btn_aport is written
        /// into this object in place.
        /// </summary>
        LVI_Line m_clSelectedItem = null;
        /// <summary>
        /// Working copy shown in the input panel; set to a fresh item in new mode and to a clone of
        /// the selection in edit mode.
        /// </summary>
        LVI_Line m_clItem = null;
        /// <summary>
        /// Non-null only during edit mode; CheckForModify reads null as new mode, and closing edit
        /// mode restores m_clItem from it.
        /// </summary>
        LVI_Line m_clItem_ToCheck = null;
        // Keeps btn_aport marked while editing: set when editing begins with unsaved changes (a
        // delete or an added symbol), or when a picture is chosen, which may have the old name.
        bool m_bToSave = false;

        /// <summary>
        /// Bound once as ItemsSource; because it is a plain List, each change is followed by
        /// LV_Line.Items.Refresh().
        /// </summary>
        private List<LVI_Line> m_ListItems = new List<LVI_Line>();
        /// <summary>
        /// Panel heights: 175 shows the input grid NewLine and 0 hides it.
        /// </summary>
        GridLength m_NewLineHeight = new GridLength(175);
        GridLength m_Height_0 = new GridLength(0);

        /// <summary>
        /// Full paths of pictures to delete; SavePic deletes them and clears the list.
        /// </summary>
        List<string> m_csListToDel = new List<string>();
        /// <summary>
        /// Maps each temp copy to its final path in the user symbol picture folder; SavePic removes
        /// an entry once its move succeeds.
        /// </summary>
        Dictionary<string, string> m_csDicToCopy = new Dictionary<string, string>();

        /// <summary>
        /// Picture source path: set when edit mode begins from the user symbol path and the item's
        /// file name, or set to the full path of a file chosen in btn_Path_Click.
        /// </summary>
        string m_csFileName = string.Empty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public Lines(MainWindow clParentPage)
        {
            InitializeComponent();

            m_clParentPage = clParentPage;

            // LoadLines clears and refills this same list instance, so the binding stays valid
            // across reloads.
            LV_Line.ItemsSource = m_ListItems;
        }

        #endregion Constructors

        #region Events

        /// <summary>
        /// On show, the list is rebuilt from the file and all pending state is reset. On hide, the
        /// temp folder is removed, so picture copies that were never saved are dropped.
        /// </summary>
        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                LoadLines();

                // Cleared after loading so that queued deletions and moves from an earlier visit
                // cannot run on the next save.
                m_csListToDel.Clear();
                m_csDicToCopy.Clear();

                m_clSelectedItem = null;
                m_clItem = null;
                m_clItem_ToCheck = null;

                // Unmarked because the list now matches the file; with nothing selected, edit and
                // delete stay off.
                btn_aport.SetIsSelected(false);
                this.btn_Edit.IsEnabled = false;
                this.btn_delete.IsEnabled = false;

                lbl_Speicherort.Text = "Speicherort: " + m_clParentPage.m_Path_Lines;
            }
            else
            {
                // Holds the copies made by SavePicToTemp that SavePic has not yet moved.
                if (Directory.Exists(m_clParentPage.m_csTempFolder))
                    Directory.Delete(m_clParentPage.m_csTempFolder, true);
            }

            this.BringIntoView();
        }

        /// <summary>
        /// Tracks the list selection only while the panel is closed, so m_clSelectedItem keeps
        /// pointing at the item being edited.
        /// </summary>
        private void LV_Line_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (btn_new.GetIsSelected())
            {
                return;
            }
            if (this.btn_Edit.GetIsSelected())
            {
                return;
            }

            // Null when nothing is selected, which disables edit and delete.
            LVI_Line _Item = (LVI_Line)((ListView)sender).SelectedItem;
            if (_Item != null)
            {
                this.m_clSelectedItem = _Item;
                this.btn_Edit.IsEnabled = true;
                this.btn_delete.IsEnabled = true;
            }
            else
            {
                this.m_clSelectedItem = null;
                this.btn_Edit.IsEnabled = false;
                this.btn_delete.IsEnabled = false;
            }
        }

        /// <summary>
        /// The picture's full path is built from the user symbol path, the picture folder name and
        /// the stored file name, and is only queued here. The entry is removed from the list at
        /// once, but the file changes only when btn_aport saves.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            m_csListToDel.Add(Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Line_Pic, this.m_clSelectedItem.PathRelative_Pic));

            m_ListItems.Remove(m_clSelectedItem);
            this.LV_Line.Items.Refresh();

            // Marking btn_aport makes its next click, outside new and edit mode, save the table.
            btn_aport.SetIsSelected(true);
        }

        /// <summary>
        /// The mode checks run in this order: new mode first, then edit mode, then a pending save.
        /// The same button therefore confirms the panel before it ever saves.
        /// </summary>
        private void btn_aport_Click(object sender, RoutedEventArgs e)
        {
            if (btn_new.GetIsSelected())
            {
                // When a field is empty, CheckNewSymbol shows a message and the panel stays open.
                if (!CheckNewSymbol())
                    return;

                // Runs before the item is added because it may rename m_clItem.PathRelative_Pic to
                // a timestamped file name.
                SavePicToTemp();

                m_ListItems.Add(this.m_clItem);
                this.LV_Line.Items.Refresh();

                // With btn_new selected, this call closes the panel and nulls m_clItem; btn_aport
                // stays marked because CheckForModify always returns true in new mode.
                btn_new_Click(sender, e);
            }
            else if (btn_Edit.GetIsSelected())
            {

                // Example: if the item holds a.png, edit mode sets m_csFileName to the user symbol
                // path joined with a.png. Picking any file through the dialog replaces it with
                // that file's full path, so the two strings differ.
                if (m_csFileName != Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clSelectedItem.PathRelative_Pic))
                {
                    // The old picture is queued for deletion only when another file was chosen,
                    // even one with the same name.
                    // Deletion waits until the save, so until then the change can be dropped by
                    // leaving the page.
                    m_csListToDel.Add(Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Line_Pic, this.m_clSelectedItem.PathRelative_Pic));

                    SavePicToTemp();
                }

                // The working values are written into the list object itself, so the list shows
                // them after the refresh.
                m_clSelectedItem.Code = m_clItem.Code;
                m_clSelectedItem.Width = m_clItem.Width;
                m_clSelectedItem.Layername = m_clItem.Layername;
                m_clSelectedItem.gtcColor.Argb = m_clItem.gtcColor.Argb; //Color
                m_clSelectedItem.Colorname = m_clItem.Colorname;
                // Copied after SavePicToTemp, which may have given the picture a new timestamped
                // name.
                m_clSelectedItem.PathRelative_Pic = m_clItem.PathRelative_Pic;
                m_clSelectedItem.Linetype = m_clItem.Linetype;
                // Recomputes the display pattern from the Linetype that was just copied.
                SetLineType(ref m_clSelectedItem);
                LV_Line.Items.Refresh();

                // With btn_Edit selected, this call closes the panel, resets m_clItem from the
                // snapshot and sets the snapshot to null.
                btn_Edit_Click(sender, e);
            }
            else if (btn_aport.GetIsSelected())
            {
                // When SavePic reports a failed move or temp cleanup, btn_aport stays marked; the
                // table below is written in either case.
                btn_aport.SetIsSelected(!SavePic());

                CL_obmenoLineSymbolCollection _clLinesToSave = new CL_obmenoLineSymbolCollection();
                // Keys are "0", "1", … in list order, so the file takes the current order of the
                // list.
                int _iCount = 0;
                foreach (var LV_Item in this.m_ListItems)
                {
                    // CLONE aktuell nur in diese Richtung
                    CL_obmenoLineSymbol itemToSave = LV_Item.CloneLVI();
                    // List items hold only a file name, because LoadLines strips the folder; the
                    // picture folder name is added back here. Example: arrow.png is stored as the
                    // picture folder name joined with arrow.png.
                    itemToSave.PathRelative_Pic = Path.Combine(m_clParentPage.m_csFolderName_Line_Pic, LV_Item.PathRelative_Pic);

                    _clLinesToSave.Entries.Add(_iCount.ToString(), itemToSave);
                    _iCount++;
                }

                // After a successful write, the list is rebuilt from the file so it shows exactly
                // what was stored.
                if (_clLinesToSave.SaveLineTableToFile(m_clParentPage.m_Path_Lines))
                    LoadLines();
            }
        }

        /// <summary>
        /// Toggles new mode. Opening it locks the list, the back button, edit and delete; closing
        /// it unlocks them and re-enables edit and delete only when the list still has a selection.
        /// </summary>
        private void btn_new_Click(object sender, RoutedEventArgs e)
        {
            if (!btn_new.GetIsSelected())              // -----> Grid nach unten fahren
            {
                // UpdateBTN ends in UpdateColor, which calls CheckForModify while the snapshot is
                // null. As a result, btn_aport is marked as soon as the panel opens.
                m_clItem = new LVI_Line();
                this.UpdateBTN(m_clItem);

                btn_new.SetIsSelected(true);
                this.LV_Line.IsEnabled = false;
                m_clParentPage.btn_Zurück.IsEnabled = false;
                this.NewLine.Height = m_NewLineHeight;
                this.btn_Edit.IsEnabled = false;
                this.btn_delete.IsEnabled = false;
            }
            else                                        // ----> Grid nach oben fahren
            {
                btn_new.SetIsSelected(false);
                if (this.LV_Line.SelectedIndex != -1)
                {
                    this.btn_Edit.IsEnabled = true;
                    this.btn_delete.IsEnabled = true;
                }
                this.NewLine.Height = m_Height_0;
                this.LV_Line.IsEnabled = true;
                m_clParentPage.btn_Zurück.IsEnabled = true;
                m_clItem = null;
            }
        }

        /// <summary>
        /// Toggles edit mode. The branch order mirrors btn_new_Click: a selected button means the
        /// panel is open and is now being closed.
        /// </summary>
        private void btn_Edit_Click(object sender, RoutedEventArgs e)
        {
            if (this.btn_Edit.GetIsSelected())              // ----> Grid nach oben fahren
            {
                btn_Edit.SetIsSelected(false);
                this.NewLine.Height = m_Height_0;
                this.btn_delete.IsEnabled = true;
                this.btn_new.IsEnabled = true;
                this.LV_Line.IsEnabled = true;
                m_clParentPage.btn_Zurück.IsEnabled = true;
                // The working copy goes back to the values the item had when editing began, and
                // the null snapshot takes CheckForModify out of edit mode.
                this.m_clItem = m_clItem_ToCheck.CloneLVI();
                m_clItem_ToCheck = null;
            }
            else                                        // -----> Grid nach unten fahren
            {
                m_bToSave = btn_aport.GetIsSelected();

                // Two separate clones are made. CheckForModify compares the working copy with
                // m_clSelectedItem, and the snapshot is used only to restore m_clItem and to
                // signal edit mode.
                m_clItem_ToCheck = m_clSelectedItem.CloneLVI();

                m_clItem = m_clSelectedItem.CloneLVI();

                btn_Edit.SetIsSelected(true);
                this.NewLine.Height = m_NewLineHeight;
                this.btn_delete.IsEnabled = false;
                this.btn_new.IsEnabled = false;
                this.LV_Line.IsEnabled = false;
                m_clParentPage.btn_Zurück.IsEnabled = false;

                // Runs after the snapshot is set, so the CheckForModify call inside UpdateColor
                // already uses edit-mode rules.
                this.UpdateBTN(m_clItem);

                // Baseline that btn_aport_Click compares with m_csFileName to detect a newly
                // chosen picture.
                m_csFileName = Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clItem.PathRelative_Pic);
            }
        }

        /// <summary>
        /// Tastatur_Alpha returns the old text on cancel or empty input, so in those cases the text
        /// matches and nothing changes.
        /// </summary>
        private void btn_Code_Click(object sender, RoutedEventArgs e)
        {
            string newCode = Tastatur_Alpha(this.btn_Code.Content.ToString());

            if (!string.IsNullOrEmpty(newCode))
            {
                if (newCode != btn_Code.Content.ToString())
                {
                    this.btn_Code.Content = newCode;
                    m_clItem.Code = newCode;
                    this.btn_aport.SetIsSelected(CheckForModify());
                }
            }
        }

        private void btn_Thickness_Click(object sender, RoutedEventArgs e)
        {
            // Width is shown with two decimals in invariant culture. Example: 0.5 is shown as
            // "0.50", and confirming "0.50" unchanged returns early.
            string _NewThickness = Tastatur_Num(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", m_clItem.Width));

            if (!string.IsNullOrEmpty(_NewThickness))
            {
                if (_NewThickness == string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", m_clItem.Width))
                {
                    return;
                }

                double _Thickness = 1;
                // Text that is no number gives the default 1.
                if (!double.TryParse(_NewThickness, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _Thickness))
                    _Thickness = 1;

                // The button shows the value rounded to two decimals, while Width keeps the full
                // parsed value.
                btn_Thickness.Content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", _Thickness);
                m_clItem.Width = _Thickness;
                btn_aport.SetIsSelected(CheckForModify());
            }
        }

        private void btn_Layer_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as the code field: only a different, non-empty text updates the layer name
            // and the save mark.
            string newLayer = Tastatur_Alpha(btn_Layer.Content.ToString());

            if (!string.IsNullOrEmpty(newLayer))
            {
                if (newLayer != btn_Layer.Content.ToString())
                {
                    btn_Layer.Content = newLayer;
                    m_clItem.Layername = newLayer;
                    this.btn_aport.SetIsSelected(CheckForModify());
                }
            }
        }

        private void btn_Path_Click(object sender, RoutedEventArgs e)
        {
            // The Transfer dialog is limited to PNG files and opens in the last working directory.
            string _sPictureFilter = "PNG (*.png)|*.png";

            Transfer TransferWindow = new Transfer();
            TransferWindow.LoadSave = DialogType.Open;
            TransferWindow.Title = "Bild laden";
            TransferWindow.AddExtension = true;
            TransferWindow.DefaultExt = string.Empty;
            TransferWindow.InitialDirectory = m_clParentPage.m_WorkingPath;
            TransferWindow.FileName = "";
            TransferWindow.Filter = _sPictureFilter;
            TransferWindow.PreviewWindow = false;
            TransferWindow.ShowDialog();

            // Nothing is copied yet. The full path is kept in m_csFileName, and only the file name
            // goes into PathRelative_Pic; the copy happens when btn_aport confirms.
            if (TransferWindow.DialogResult.GetValueOrDefault())
            {
                m_clParentPage.m_WorkingPath = TransferWindow.FileDirectory;
                m_csFileName = TransferWindow.FileComplete;
                m_bToSave = true;
                btn_Pic.Content = TransferWindow.FileName;
                m_clItem.PathRelative_Pic = TransferWindow.FileName;
                this.btn_aport.SetIsSelected(CheckForModify());
            }
        }

        /// <summary>
        /// Each entry's Tag holds the line type key that SetLineType maps. SelectedIndex is -1
        /// after UpdateBTN resets the combo, and in that case the handler does nothing.
        /// </summary>
        private void cbo_LineTyp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbo_LineTyp.SelectedIndex != -1)
            {
                m_clItem.Linetype = ((ComboBoxItem)cbo_LineTyp.SelectedItem).Tag.ToString();
                this.SetLineType(ref m_clItem);
                this.btn_aport.SetIsSelected(CheckForModify());
            }
        }

        private void btn_Color_R_Click(object sender, RoutedEventArgs e)
        {
            // Tastatur_Color returns only an integer from 0 to 255 or the old text, so the three
            // int.Parse calls receive digits.
            btn_Color_R.Content = this.Tastatur_Color(btn_Color_R.Content.ToString());

            this.UpdateColor(int.Parse(btn_Color_R.Content.ToString()), int.Parse(btn_Color_G.Content.ToString()), int.Parse(btn_Color_B.Content.ToString()));
        }

        private void btn_Color_G_Click(object sender, RoutedEventArgs e)
        {
            btn_Color_G.Content = this.Tastatur_Color(btn_Color_G.Content.ToString());

            this.UpdateColor(int.Parse(btn_Color_R.Content.ToString()), int.Parse(btn_Color_G.Content.ToString()), int.Parse(btn_Color_B.Content.ToString()));
        }

        private void btn_Color_B_Click(object sender, RoutedEventArgs e)
        {
            btn_Color_B.Content = this.Tastatur_Color(btn_Color_B.Content.ToString());

            this.UpdateColor(int.Parse(btn_Color_R.Content.ToString()), int.Parse(btn_Color_G.Content.ToString()), int.Parse(btn_Color_B.Content.ToString()));
        }

        #region Tastatur

        /// <summary>
        /// Opens the numeric keypad on a temporary WinForms TextBox. Example: entering 300, or
        /// cancelling, returns the original text.
        /// </summary>
        string Tastatur_Color(string Text)
        {
            System.Windows.Forms.TextBox _txtbox = new System.Windows.Forms.TextBox();
            _txtbox.Text = Text;
            using (OBMENOTastatur.TastaturNum frmKeypad = new OBMENOTastatur.TastaturNum(_txtbox))
            {
                frmKeypad.ShowDialog();
                if (frmKeypad.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (int.TryParse(_txtbox.Text, out int _Value) && _Value <= 255 && _Value >= 0)
                    {
                        _txtbox.Text = _txtbox.Text.Replace(".", ",");
                        return _txtbox.Text;
                    }
                }
            }
            return Text;
        }

        /// <summary>
        /// Returns the keypad text only on OK and when it is not empty, so a field cannot be
        /// cleared this way.
        /// </summary>
        string Tastatur_Alpha(string Text)
        {
            System.Windows.Forms.TextBox _txtbox = new System.Windows.Forms.TextBox();
            _txtbox.Text = Text;
            using (OBMENOTastatur.TastaturAlpha frm = new OBMENOTastatur.TastaturAlpha(_txtbox))
            {
                frm.ShowDialog();
                if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(_txtbox.Text))
                    {
                        return _txtbox.Text;
                    }
                }
            }
            return Text;
        }

        /// <summary>
        /// Same rule as Tastatur_Alpha, using the numeric keypad.
        /// </summary>
        string Tastatur_Num(string Text)
        {
            System.Windows.Forms.TextBox _txtbox = new System.Windows.Forms.TextBox();
            _txtbox.Text = Text;
            using (OBMENOTastatur.TastaturNum frm = new OBMENOTastatur.TastaturNum(_txtbox))
            {
                frm.ShowDialog();
                if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(_txtbox.Text))
                    {
                        return _txtbox.Text;
                    }
                }
            }
            return Text;
        }
        #endregion Tastatur

        #endregion Events

        #region Methods

        private void UpdateColor(int R, int G, int B)
        {
            // Sets the preview and the item from the same colour with alpha 255. Colorname takes
            // WPF's Color.ToString form: for example, 255, 0, 0 gives "#FFFF0000", the value
            // CheckForModify compares.
            border_Color.Background = new SolidColorBrush(Color.FromArgb(255, (byte)R, (byte)G, (byte)B));
            string _Color = Color.FromArgb(255, (byte)R, (byte)G, (byte)B).ToString();
            m_clItem.Colorname = _Color;
            m_clItem.gtcColor.Alpha = 255;
            m_clItem.gtcColor.Red = (byte)R;
            m_clItem.gtcColor.Green = (byte)G;
            m_clItem.gtcColor.Blue = (byte)B;
            this.btn_aport.SetIsSelected(CheckForModify());
        }

        /// <summary>
        /// Fills every panel button from the item. Both callers pass m_clItem, so the final
        /// UpdateColor call also writes Colorname and alpha back into the working copy.
        /// </summary>
        private void UpdateBTN(LVI_Line _Line)
        {
            btn_Code.Content = _Line.Code;
            btn_Thickness.Content = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", _Line.Width);
            btn_Layer.Content = _Line.Layername;
            btn_Color_R.Content = (int)_Line.gtcColor.Red;
            btn_Color_G.Content = (int)_Line.gtcColor.Green;
            btn_Color_B.Content = (int)_Line.gtcColor.Blue;
            btn_Pic.Content = Path.GetFileName(_Line.PathRelative_Pic);

            // Reset first, so that an unknown Linetype leaves the combo empty. Selecting a
            // matching item raises cbo_LineTyp_SelectionChanged, which writes Linetype back into
            // m_clItem.
            cbo_LineTyp.SelectedIndex = -1;
            foreach (ComboBoxItem item in cbo_LineTyp.Items)
            {
                if (item.Tag.ToString() == _Line.Linetype.ToString())
                    item.IsSelected = true;
            }

            this.UpdateColor(_Line.gtcColor.Red, _Line.gtcColor.Green, _Line.gtcColor.Blue);
        }

        /// <summary>
        /// The list is emptied before the file check, so a missing file leaves an empty list; that
        /// early return skips the refresh.
        /// </summary>
        private void LoadLines()
        {
            m_ListItems.Clear();

            if (!File.Exists(m_clParentPage.m_Path_Lines))
                return;

            m_clLines.LoadUserSymbolTableFromFile(m_clParentPage.m_Path_Lines);
            if (m_clLines != null)
            {
                foreach (KeyValuePair<string, CL_obmenoLineSymbol> _Line in m_clLines.UserSymbolTable.Entries)
                {
                    LVI_Line _NewLine = new LVI_Line();
                    _NewLine.Code = _Line.Value.Code;
                    _NewLine.Width = _Line.Value.Width;
                    _NewLine.Layername = _Line.Value.Layername;
                    // Only red, green and blue are copied channel by channel, together with
                    // Colorname.
                    _NewLine.gtcColor.Red = _Line.Value.gtcColor.Red;
                    _NewLine.gtcColor.Green = _Line.Value.gtcColor.Green;
                    _NewLine.gtcColor.Blue = _Line.Value.gtcColor.Blue;
                    _NewLine.Colorname = _Line.Value.Colorname;
                    // Keeps only the file name; saving adds the picture folder name back.
                    _NewLine.PathRelative_Pic = Path.GetFileName(_Line.Value.PathRelative_Pic);
                    _NewLine.Linetype = _Line.Value.Linetype;

                    // Fills LV_LineType so the list can show the line pattern.
                    SetLineType(ref _NewLine);

                    m_ListItems.Add(_NewLine);
                }
            }
            LV_Line.Items.Refresh();
        }

        /// <summary>
        /// Maps the keys CONTINUOUS, HIDDEN and DOT to display patterns. Any other value leaves
        /// LV_LineType as it was.
        /// </summary>
        private void SetLineType(ref LVI_Line _Line)
        {
            if (_Line == null) { return; }
            switch (_Line.Linetype)
            {
                case "CONTINUOUS":
                    _Line.LV_LineType = "_______";
                    break;
                case "HIDDEN":
                    _Line.LV_LineType = "-------";
                    break;
                case "DOT":
                    _Line.LV_LineType = ".......";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies m_csFileName into the picture subfolder of the temp folder and creates both
        /// folders if needed. If the name already exists in the final folder or the temp folder, a
        /// timestamp is added and the new name is written to m_clItem.PathRelative_Pic.
        /// </summary>
        private void SavePicToTemp()
        {
            obmeno.Util.Logger.writeToLogFile("INFO: SavePicToTemp");

            if (!Directory.Exists(m_clParentPage.m_csTempFolder))
            {
                obmeno.Util.Logger.writeToLogFile("INFO: Create Temp-Folder");
                Directory.CreateDirectory(m_clParentPage.m_csTempFolder);
            }

            if (!Directory.Exists(Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Line_Pic)))
            {
                obmeno.Util.Logger.writeToLogFile("INFO: Create Pic-Folder");
                Directory.CreateDirectory(Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Line_Pic));
            }

            string _FileToSave = Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Line_Pic,
                Path.GetFileName(m_csFileName));
            if (File.Exists(Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Line_Pic, Path.GetFileName(m_csFileName))) || File.Exists(_FileToSave))
            {
                // Example: arrow.png becomes arrow_ followed by the current time in
                // yyyy-MM-dd_HH-mm-ss form, then .png.
                _FileToSave = Path.Combine(Path.GetDirectoryName(_FileToSave), Path.GetFileNameWithoutExtension(_FileToSave) + "_" +
                    DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + Path.GetExtension(_FileToSave));

                m_clItem.PathRelative_Pic = Path.GetFileName(_FileToSave);
            }

            try
            {
                // A failed copy is only logged. The target is not queued, as SavePic would have
                // nothing to move.
                File.Copy(m_csFileName, _FileToSave, true);
            }
            catch (Exception ex)
            {
                obmeno.Util.Logger.writeToLogFile("ERROR: Copy Temp-Pic: " + ex.Message);
                return;
            }

            // The destination uses the final file name, so a timestamped name carries through to
            // the move.
            m_csDicToCopy.Add(_FileToSave, Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Line_Pic,
                Path.GetFileName(_FileToSave)));
        }

        /// <summary>
        /// Im Pfad $USERSYMBOLPATH\\LINES\\Pics speicher
        /// </summary>
        private bool SavePic()
        {
            // Applies the queued changes in order: it creates the destination folder, deletes
            // queued pictures, moves the temp copies, and then removes the temp picture folder.
            obmeno.Util.Logger.writeToLogFile("INFO: SavePic");

            if (!Directory.Exists(m_clParentPage.m_Path_LinesPic))
            {
                obmeno.Util.Logger.writeToLogFile("INFO: Create Folder");
                Directory.CreateDirectory(m_clParentPage.m_Path_LinesPic);
            }

            obmeno.Util.Logger.writeToLogFile("INFO: Delete Pictures");
            // Deletions run before any moves; a path that no longer exists is skipped.
            foreach (var dell in m_csListToDel)
            {
                if (File.Exists(dell))
                    File.Delete(dell);
            }
            m_csListToDel.Clear();

            obmeno.Util.Logger.writeToLogFile("INFO: Move Pic");
            // Loops over a copy of the entries because successful moves are removed from the
            // dictionary inside the loop.
            foreach (var toCopy in m_csDicToCopy.ToList())
            {
                try
                {
                    File.Move(toCopy.Key, toCopy.Value);
                    m_csDicToCopy.Remove(toCopy.Key);
                }
                catch (Exception ex)
                {
                    obmeno.Util.Logger.writeToLogFile("ERROR: Move Pic: " + ex.Message);
                }
            }

            // A picture that could not be moved stays queued in the temp folder, and false keeps
            // btn_aport selected for another try.
            if (m_csDicToCopy.Count > 0)
                return false;

            try
            {
                // Reached only when every move succeeded; a failed folder delete returns false,
                // which keeps btn_aport marked.
                if (Directory.Exists(Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Line_Pic)))
                    Directory.Delete(Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Line_Pic), true);

                m_csDicToCopy.Clear();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks the panel buttons and the combo, not m_clItem, and shows one message when any of
        /// them is empty.
        /// </summary>
        private bool CheckNewSymbol()
        {
            bool _Check = true;

            if (this.btn_Code.Content.ToString() == string.Empty)
                _Check = false;
            if (this.cbo_LineTyp.SelectedIndex == -1)
                _Check = false;
            if (this.btn_Thickness.Content.ToString() == string.Empty)
                _Check = false;
            if (this.btn_Pic.Content.ToString() == string.Empty)
                _Check = false;
            if (this.btn_Layer.Content.ToString() == string.Empty)
                _Check = false;

            if (!_Check)
            {
                using (ObmenoMessageBox _Msg = new ObmenoMessageBox(MsgTitle.Hinweis, ButLayout.Ok, "Das Symbol ist nicht vollständig definiert. \n\nBitte überprüfen sie ihre Eingaben", new System.Drawing.Point(0, 0), new System.Drawing.Size(720, 560)))
                { _Msg.ShowDialog(); }
            }

            return _Check;
        }

        /// <summary>
        /// Returns whether btn_aport should be marked. In new mode this is always true. In edit
        /// mode it is false only when m_bToSave is not set and every compared field matches the
        /// selected item. Colour is compared through Colorname only.
        /// </summary>
        private bool CheckForModify()
        {
            if (this.m_clItem_ToCheck == null || m_bToSave)
                return true;
            else
            {
                // Width is compared exactly as a double. Example: changing 0.5 to 0.75 and back to
                // 0.5 returns false and unmarks btn_aport, unless m_bToSave is set.
                if (m_clItem.Code == m_clSelectedItem.Code && m_clItem.Colorname == m_clSelectedItem.Colorname && m_clItem.Layername == m_clSelectedItem.Layername &&
                    m_clItem.Linetype == m_clSelectedItem.Linetype && m_clItem.LV_LineType == m_clSelectedItem.LV_LineType && m_clItem.PathRelative_Pic == m_clSelectedItem.PathRelative_Pic &&
                    m_clItem.Symbol == m_clSelectedItem.Symbol && m_clItem.Width == m_clSelectedItem.Width)
                    return false;
                else
                    return true;
            }

        }
        #endregion Methods

    }
}
