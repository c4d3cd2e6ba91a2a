using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using obmeno.PaL;
using obmeno.WPF.OBMENO_Button;
using OBMENOMessageBoxen;
using Util = obmeno.Util;
using OBMENO_Explorer_WPF;

namespace SyroRel
{
    /// <summary>
    /// Interaktionslogik für Points.xaml
    /// </summary>
    public partial class Points : System.Windows.Controls.Page
    {
        #region Variables

        private CL_obmenoPointSymbolCollection m_clPoints = new CL_obmenoPointSymbolCollection();

        private MainWindow m_clParentPage = null;


        /// <summary>
        /// This is the instance inside m_ListItems, so edits and deletes act on it directly.
        /// </summary>
        private LVI_Points m_clSelectedItem = null;

        /// <summary>
        /// Item, welches editiert, oder neu angelegt wird
        /// </summary>
        private LVI_Points m_clItem = null;

        /// <summary>
        /// Überprüft, ob beim Editieren auch eine Änderung stattgefunden hat
        /// </summary>
        private LVI_Points m_clItem_ToCheck = null;

        /// <summary>
        /// Keeps btn_aport marked while editing: set when editing begins with unsaved changes
        /// (a delete or an added symbol), or when a file is chosen, which may have the old name.
        /// </summary>
        private bool m_bToSave = false;

        /// <summary>
        /// This list is bound as ItemsSource in the constructor. A plain List&lt;T&gt; raises no
        /// change notifications, so every add, remove or field change is followed by
        /// LV_Points.Items.Refresh().
        /// </summary>
        private System.Collections.Generic.List<LVI_Points> m_ListItems = new List<LVI_Points>();

        /// <summary>
        /// This is the height of RowPoint while the entry row is open; m_Height_0 collapses it.
        /// </summary>
        private System.Windows.GridLength m_NewLineHeight = new System.Windows.GridLength(150);
        private System.Windows.GridLength m_Height_0 = new System.Windows.GridLength(0);

        /// <summary>
        /// Liste mit Pfaden, dessen Bilder gelöscht werden sollen
        /// </summary>
        private List<string> m_csListToDelPic = new List<string>();

        /// <summary>
        /// Liste mit Pfaden, dessen Symbole gelöscht werden sollen
        /// </summary>
        private List<string> m_csListToDelSymbol = new List<string>();

        /// <summary>
        /// Dictionary mit Pfaden, dessen Bilder kopiert/verschoben werden sollen
        /// </summary>
        private Dictionary<string, string> m_csDicToCopyPic = new Dictionary<string, string>();

        /// <summary>
        /// Dictionary mit Pfaden, dessen Symbole kopiert/verschoben werden sollen
        /// </summary>
        private Dictionary<string, string> m_csDicToCopySymbol = new Dictionary<string, string>();

        /// <summary>
        /// Voll-Pfad des editierenden Bildes, sonst string.Empty
        /// </summary>
        private string m_csFileName_Pic = string.Empty;

        /// <summary>
        /// Voll-Pfad des editierenden Symbols, sonst string.Empty
        /// </summary>
        private string m_csFileName_Symbol = string.Empty;

        #endregion

        // --------------------------------------------------

        #region Init

        public Points(MainWindow clParentPage)
        {
            // This must run first, because the named controls are null until it does.
            InitializeComponent();


            // The visibility handler and every save path take their folders from this window, so
            // it must not be null.
            m_clParentPage = clParentPage;

            // --------------------------------------------------

            LV_Points.ItemsSource = m_ListItems;
        }

        #endregion

        // --------------------------------------------------

        #region Page

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On hide, the whole temp folder is deleted recursively, so files that were staged but
            // not yet saved with btn_aport are discarded.
            if ((bool)e.NewValue == true)
            {
                // Wenn Punkte-Tabelle sichtbar ist, dann Punkte laden (falls vorhanden)
                LoadPoints();

                // Alle Lösch- und Kopier-Listen löschen, um eine neue aufzubauen
                m_csListToDelPic.Clear();
                // Queues from an earlier visit are dropped, because the temp folder they point
                // into was deleted when the page was hidden.
                m_csDicToCopyPic.Clear();
                m_csListToDelSymbol.Clear();
                m_csDicToCopySymbol.Clear();

                m_clSelectedItem = null;
                m_clItem = null;
                m_clItem_ToCheck = null;

                // Roten Rahmen entfernen
                btn_aport.SetIsSelected(false);

                // Wenn '-1' selektiert, dann diese Buttons nicht sichtbar
                btn_Edit.IsEnabled = false;
                btn_delete.IsEnabled = false;

                lbl_Speicherort.Text = "Speicherort: " + m_clParentPage.m_Path_Points;
            }
            else
            {
                // Wenn die Seite nicht sichtbar ist, Temp-Ordner löschen
                if (Directory.Exists(m_clParentPage.m_csTempFolder))
                    Directory.Delete(m_clParentPage.m_csTempFolder, true);
            }

            this.BringIntoView();
        }

        #endregion

        // --------------------------------------------------

        #region ListView

        /// <summary>
        /// Holt bei auswahlwechsel den Datensatz zum aktuell ausgewählten Element.
        /// Nicht aktiv, wenn ein Datensatz editiert, oder neu angelegt wird.
        /// </summary>
        private void LV_Points_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Die ListView-Auswahl und somit auch Edit- und Delete-Button nicht sichtbar, wenn ein Symbol editiert oder neu angelegt wird
            if (btn_new.GetIsSelected())
                return;

            // While an entry is open, selection changes are ignored, so m_clSelectedItem keeps
            // pointing at the item being edited; btn_aport writes into that instance.
            if (btn_Edit.GetIsSelected())
                return;

            LVI_Points tmp = (LVI_Points)((System.Windows.Controls.ListView)sender).SelectedItem;
            if (tmp != null)
            {
                m_clSelectedItem = tmp;
                btn_Edit.IsEnabled = true;
                btn_delete.IsEnabled = true;
            }
            else
            {
                m_clSelectedItem = null;
                btn_Edit.IsEnabled = false;
                btn_delete.IsEnabled = false;
            }
        }

        #endregion

        // --------------------------------------------------
        
        #region btn_delete_Click

        /// <summary>
        /// Fügt das selektierte Symbol in die Listen zum Löschen hinzu.
        /// Löscht das Symbol aus der ListView.
        /// Pfade werden erst beim speichern gelöscht.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // Pfad wird hinzugefügt, aber nicht gelöscht
            // -> Datei kann immer noch durch gehen...
            m_csListToDelSymbol.Add(System.IO.Path.Combine(
            m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Symbols, m_clSelectedItem.PathRelative_Symbol));

            // Deletion is deferred: both full paths are queued and removed only when SavePic and
            // SaveSymbol run. Entries hold bare file names, so "a.png" becomes <user symbol
            // path>\<pic folder>\a.png. This relies on m_clSelectedItem, which exists whenever
            // btn_delete is enabled.
            m_csListToDelPic.Add(System.IO.Path.Combine(
            m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Pic, m_clSelectedItem.PathRelative_Pic));

            // --------------------------------------------------

            m_ListItems.Remove(m_clSelectedItem);
            this.LV_Points.Items.Refresh();

            // This marks unsaved changes; the table-save branch of btn_aport_Click runs only while
            // this flag is set.
            btn_aport.SetIsSelected(true);
        }

        #endregion

        // --------------------------------------------------

        #region btn_aport_Click

        /// <summary>
        /// Speichert die Punkte in die Punkte-Tabelle
        /// </summary>
        private void btn_aport_Click(object sender, RoutedEventArgs e)
        {
            // Fügt Neuanlegung eines Symbols ein
            if (btn_new.GetIsSelected())
            {
                // The button has three roles, checked in this order: commit a new entry, commit an
                // edit, save the table. While an entry row is open, a click only commits it; the
                // table is written by a later click when neither mode is active. An incomplete new
                // entry returns here with the row still open.
                if (!CheckNewSymbol())
                    return;

                // --------------------------------------------------

                // Datei(en) kopieren/verschieben
                SavePicToTemp();
                // Both files are staged before m_clItem is added, because staging may rename them
                // and update m_clItem's paths.
                SaveSymbolToTemp();

                // --------------------------------------------------

                m_ListItems.Add(m_clItem);
                this.LV_Points.Items.Refresh();

                // With btn_new still selected, this call takes the leave branch: it hides the
                // entry row, unlocks the list and the back button, and sets m_clItem to null. The
                // added item stays in m_ListItems.
                btn_new_Click(sender, e);
                return;
            }

            // Ändert (falls stattgefunden) die Werte des Selektierten
            if (btn_Edit.GetIsSelected())
            {
                // Wenn die Pfade nicht identisch sind, dann neuee Bilder verarbeiten
                // Zielordner jeweils definieren, um später beim speichern der Tabelle Pfade nur den Dateiname zu übersetzen
                if (m_csFileName_Pic != System.IO.Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clSelectedItem.PathRelative_Pic))
                {
                    // Only another chosen file, even one with the same name, queues the old file
                    // for deletion and stages the new one. m_clSelectedItem still holds the old
                    // names here because they are overwritten further down.
                    m_csListToDelPic.Add(System.IO.Path.Combine(
                        m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Pic, m_clSelectedItem.PathRelative_Pic));

                    // Datei(en) kopieren/verschieben
                    SavePicToTemp();
                }

                // Wenn die Pfade nicht identisch sind, dann neuee Symbole verarbeiten
                // Zielordner jeweils definieren, um später beim speichern der Tabelle Pfade nur den Dateiname zu übersetzen
                if (m_csFileName_Symbol != System.IO.Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clSelectedItem.PathRelative_Symbol))
                {
                    // The same rule applies to symbols: the old file is queued for deletion only
                    // when another file was chosen.
                    m_csListToDelSymbol.Add(System.IO.Path.Combine(
                        m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Symbols, m_clSelectedItem.PathRelative_Symbol));

                    // Datei(en) kopieren/verschieben
                    SaveSymbolToTemp();
                }


                // Values are copied into the list instance only after staging, since staging may
                // have renamed m_clItem's file names.
                m_clSelectedItem.Code = m_clItem.Code;
                m_clSelectedItem.Scale = m_clItem.Scale;
                m_clSelectedItem.Layername = m_clItem.Layername;
                m_clSelectedItem.PathRelative_Pic = m_clItem.PathRelative_Pic;
                m_clSelectedItem.PathRelative_Symbol = m_clItem.PathRelative_Symbol;

                this.LV_Points.Items.Refresh();

                // With btn_Edit still selected, this leaves edit mode and clears m_clItem_ToCheck.
                // btn_aport keeps the state CheckForModify gave it, so a following click saves the
                // table.
                btn_Edit_Click(sender, e);
                return;
            }

            // Aktion beendet, liste (sofern änderung vorgenommen wurde) speichern
            if (btn_aport.GetIsSelected())
            {
                // wenn das speichern der Symbole oder der Bilder fehlschlägt, dann über den Button einen erneuten Versuch erlauben
                btn_aport.SetIsSelected(
                    !(this.SaveSymbol() && this.SavePic()));

                // --------------------------------------------------

                CL_obmenoPointSymbolCollection list = new CL_obmenoPointSymbolCollection();

                // SaveSymbol ran first, and SavePic only if it succeeded, because &&
                // short-circuits. A false result keeps btn_aport selected so the user can try
                // again.
                int lv = 0;
                foreach (LVI_Points one in m_ListItems)
                {
                    // This works on a copy, so the folder prefixes added below do not change the
                    // list entries. Those must keep bare file names for the collision checks and
                    // the edit comparison.
                    CL_obmenoPointSymbol pp = one.CloneLVI();

                    // Stored paths are relative to the user symbol folder. For example, folder
                    // "Sym" and entry "PS_a.dxf" give "Sym\PS_a.dxf". LoadPoints strips them back
                    // to file names.
                    pp.PathRelative_Symbol = System.IO.Path.Combine(m_clParentPage.m_csFolderName_Point_Symbols, one.PathRelative_Symbol);
                    pp.PathRelative_Pic = System.IO.Path.Combine(m_clParentPage.m_csFolderName_Point_Pic, one.PathRelative_Pic);
                    // Ids are reassigned as 0, 1, 2, ... in list order on every save, so keys stay
                    // unique after deletes. The table is then written and, only if that succeeds,
                    // reloaded so the list reflects the file.
                    list.Items.Add(lv.ToString() /* Id */, pp);

                    lv++;
                }

                // --------------------------------------------------

                if (list.SavePointTableToFile(m_clParentPage.m_Path_Points))
                    this.LoadPoints();
            }
        }

        #endregion

        // --------------------------------------------------
        
        #region btn_new_Click

        /// <summary>
        /// Button zum anlegen eines neuen Punkt-Symbols.
        /// Es wird ein neues LVI erzeugt.
        /// </summary>
        private void btn_new_Click(object sender, RoutedEventArgs e)
        {
            // Wenn der selektieren Button nicht aktiv, dann jetzt aktivieren und eine 
            // neuen anlegen
            if (!btn_new.GetIsSelected())
            {
                m_clItem = new LVI_Points();

                this.UpdateBTN(m_clItem);

                // --------------------------------------------------

                btn_new.SetIsSelected(true);

                // The list and the back button are locked, so the selection and the page cannot
                // change while m_clItem is being filled.
                LV_Points.IsEnabled = false;
                m_clParentPage.btn_Zurück.IsEnabled = false;

                RowPoint.Height = m_NewLineHeight;

                // --------------------------------------------------

                btn_Edit.IsEnabled = false;
                btn_delete.IsEnabled = false;
            }
            else
            {
                btn_new.SetIsSelected(false);

                // Wenn die LVI einen Eintrag selektiert hat (!= -1), dann diese Buttons aktivieren
                if (LV_Points.SelectedIndex != -1)
                {
                    btn_Edit.IsEnabled = true;
                    btn_delete.IsEnabled = true;
                }

                // --------------------------------------------------

                // Rowheight vom Panel auf Null setzen, damit es nicht mehr zu sehen ist
                RowPoint.Height = m_Height_0;
                LV_Points.IsEnabled = true;
                m_clParentPage.btn_Zurück.IsEnabled = true;
                
                // The field buttons are now out of view because the row height is 0, so their
                // handlers are not reached with a null m_clItem.
                m_clItem = null;
            }
        }

        #endregion

        // --------------------------------------------------

        #region btn_Edit_Click

        /// <summary>
        /// Button zum editieren eines Symbols
        /// </summary>
        private void btn_Edit_Click(object sender, RoutedEventArgs e)
        {
            // Wenn der selektieren Button nicht aktiv, dann jetzt aktivieren und das mit 
            // der ListView selektierten und angezeigten Punkt-Symbol editieren
            if (btn_Edit.GetIsSelected())
            {
                btn_Edit.SetIsSelected(false);

                RowPoint.Height = m_Height_0;
                btn_delete.IsEnabled = true;
                btn_new.IsEnabled = true;
                LV_Points.IsEnabled = true;
                m_clParentPage.btn_Zurück.IsEnabled = true;

                // m_clItem_ToCheck is always set here, because entering edit mode sets it.
                // Clearing it afterwards makes CheckForModify count every later change as a
                // modification.
                m_clItem = m_clItem_ToCheck.CloneLVI();
                m_clItem_ToCheck = null;
            }
            else
            {
                m_bToSave = btn_aport.GetIsSelected();

                // Im Hintergrund den Wert aus der Listview holen, zum vergleichen bei der Speicherung
                // um keine Änderungen zu zu lassen, wenn nichts geänder wurde, oder zurück navigiert wird
                m_clItem_ToCheck = m_clSelectedItem.CloneLVI();

                // This is a second, separate copy. The user edits m_clItem while m_clItem_ToCheck
                // keeps the values for CheckForModify, and the list entry stays untouched until
                // btn_aport commits. It needs m_clSelectedItem to be non-null, which holds because
                // btn_Edit is enabled only with a selection.
                m_clItem = m_clSelectedItem.CloneLVI();

                // --------------------------------------------------
                // --------------------------------------------------

                btn_Edit.SetIsSelected(true);

                RowPoint.Height = m_NewLineHeight;
                btn_delete.IsEnabled = false;
                btn_new.IsEnabled = false;
                LV_Points.IsEnabled = false;
                m_clParentPage.btn_Zurück.IsEnabled = false;
                
                this.UpdateBTN(m_clItem);

                // --------------------------------------------------

                // Aktuelle Dateinamen holen
                m_csFileName_Pic = System.IO.Path.Combine(
                    m_clParentPage.m_csUserSymbolPath ,m_clItem.PathRelative_Pic);

                m_csFileName_Symbol = System.IO.Path.Combine(
                    m_clParentPage.m_csUserSymbolPath, m_clItem.PathRelative_Symbol);
            }
        }

        #endregion

        // --------------------------------------------------

        #region btn_Code_Click

        /// <summary>
        /// Button zum ändern des Codes für ein Symbol.
        /// </summary>
        private void btn_Code_Click(object sender, RoutedEventArgs e)
        {
            // Cancel or empty input returns the current content, which the comparison below treats
            // as no change.
            string tmpERG = Tastatur_Alpha(this.btn_Code.Content.ToString());

            if (string.IsNullOrEmpty(tmpERG))
                return;

            // --------------------------------------------------

            if (tmpERG != this.btn_Code.Content.ToString())
            {
                this.btn_Code.Content = tmpERG;
                m_clItem.Code = tmpERG;
                // CheckForModify compares all fields with the snapshot, so in edit mode setting a
                // value back to its original clears the mark again, unless m_bToSave keeps it.
                btn_aport.SetIsSelected(CheckForModify());
            }
        }

        #endregion

        #region btn_Skale_Click

        /// <summary>
        /// Scale is shown and compared as invariant text with two decimals, so 1.5 appears as
        /// "1.50". Typing "1.5" differs as text yet parses to 1.5, so CheckForModify, which
        /// compares the doubles, sees no change.
        /// </summary>
        private void btn_Skale_Click(object sender, RoutedEventArgs e)
        {
            string tmpERG = Tastatur_Num(String.Format(CultureInfo.InvariantCulture, "{0:F2}", m_clItem.Scale));

            if (string.IsNullOrEmpty(tmpERG))
                return;

            // --------------------------------------------------

            if (tmpERG == String.Format(CultureInfo.InvariantCulture, "{0:F2}", m_clItem.Scale))
                return;

            // --------------------------------------------------

            double buf = 1.0;
            // NumberStyles.Any with the invariant culture takes "." as the decimal point and
            // allows "," as a group separator, so "1,5" is read as 15. Text that is no number
            // gives the default 1.
            if (!Double.TryParse(tmpERG, NumberStyles.Any, CultureInfo.InvariantCulture, out buf))
                buf = 1.0;

            // --------------------------------------------------

            btn_Skale.Content = String.Format(CultureInfo.InvariantCulture, "{0:F2}", buf);
            m_clItem.Scale = buf;
            btn_aport.SetIsSelected(CheckForModify());
        }

        #endregion

        #region btn_Layer_Click

        private void btn_Layer_Click(object sender, RoutedEventArgs e)
        {
            string tmpERG = Tastatur_Alpha(this.btn_Layer.Content.ToString());

            if (string.IsNullOrEmpty(tmpERG))
                return;

            // --------------------------------------------------

            if (tmpERG == this.btn_Layer.Content.ToString())
                return;

            // --------------------------------------------------

            this.btn_Layer.Content = tmpERG;
            m_clItem.Layername = tmpERG;
            btn_aport.SetIsSelected(CheckForModify());
        }

        #endregion

        // --------------------------------------------------

        #region btn_Symbol_Click

        /// <summary>
        /// Symbol mit dem Explorer-Dialog auswählen
        /// </summary>
        private void btn_Symbol_Click(object sender, RoutedEventArgs e)
        {
            // --------------------------------------------------
            // Dialog zur Auswahl des zu ladenden Symbols starten

            string tmpFilter = string.Concat("Alle Symboldateien (*.dxf, *.vdml, *.vdcl)|*.dxf, *.vdml, *.vdcl",
                                             "|", "DXF (*.dxf)|*.dxf", "|", "VDML (*.vdml)|*.vdml", "|", "VDCL (*.vdcl)|*.vdcl");

            Transfer tmpDialog = new Transfer();

            tmpDialog.LoadSave = DialogType.Load;
            tmpDialog.Title = "Symbol laden";
            tmpDialog.AddExtension = true;
            tmpDialog.DefaultExt = string.Empty;
            tmpDialog.InitialDirectory = m_clParentPage.m_WorkingPath;
            tmpDialog.FileName = "";
            tmpDialog.Filter = tmpFilter;
            tmpDialog.PreviewWindow = false;
            tmpDialog.ShowDialog();

            // DialogResult is compared with true, so false and null both count as cancel.
            if (tmpDialog.DialogResult == true)
            {
                // The remembered folder is shared by the symbol and picture dialogs.
                m_clParentPage.m_WorkingPath = tmpDialog.FileDirectory;
                // The full source path is kept for staging; the item itself stores only the file
                // name.
                m_csFileName_Symbol = tmpDialog.FileComplete;
                m_bToSave = true;

                // The check is case-sensitive, so "ps_a.dxf" becomes "PS_ps_a.dxf".
                // SaveSymbolToTemp applies the same rule to the file it copies.
                if (!tmpDialog.FileName.StartsWith("PS_"))
                    tmpDialog.FileName = "PS_" + tmpDialog.FileName;

                btn_Symbol.Content = tmpDialog.FileName;
                m_clItem.PathRelative_Symbol = tmpDialog.FileName;
                btn_aport.SetIsSelected(CheckForModify());
            }
        }

        #endregion

        #region btn_Pic_Click

        /// <summary>
        /// Bild mit dem Explorer-Dialog auswählen
        /// </summary>
        private void btn_Pic_Click(object sender, RoutedEventArgs e)
        {
            // --------------------------------------------------
            // Dialog zur Auswahl des zu ladenden Bildes starten

            string tmpFilter = "PNG (*.png)|*.png";

            Transfer tmpDialog = new Transfer();

            tmpDialog.LoadSave = DialogType.Load;
            tmpDialog.Title = "Bild laden";
            tmpDialog.AddExtension = true;
            tmpDialog.DefaultExt = string.Empty;
            tmpDialog.InitialDirectory = m_clParentPage.m_WorkingPath;
            tmpDialog.FileName = "";
            tmpDialog.Filter = tmpFilter;
            tmpDialog.PreviewWindow = false;
            tmpDialog.ShowDialog();

            if (tmpDialog.DialogResult == true)
            {
                m_clParentPage.m_WorkingPath = tmpDialog.FileDirectory;
                // The full source path is kept for SavePicToTemp; the item stores only the file
                // name.
                m_csFileName_Pic = tmpDialog.FileComplete;
                m_bToSave = true;

                btn_Pic.Content = tmpDialog.FileName;
                m_clItem.PathRelative_Pic = tmpDialog.FileName;
                btn_aport.SetIsSelected(CheckForModify());
            }
        }

        #endregion
        
        // --------------------------------------------------
        
        #region Tastatur

        private string Tastatur_Alpha(string Text)
        {
            // The WinForms TextBox is never shown; it only carries the text into the keyboard
            // dialog and the result back out.
            System.Windows.Forms.TextBox TB_OBMENO = new System.Windows.Forms.TextBox();
            TB_OBMENO.Text = Text;

            using (OBMENOTastatur.TastaturAlpha tst = new OBMENOTastatur.TastaturAlpha(TB_OBMENO))
            {
                tst.ShowDialog();
                if (tst.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Empty input counts as cancel and the original text comes back unchanged, so
                    // callers detect no change by comparing with what they passed in.
                    if (!string.IsNullOrEmpty(TB_OBMENO.Text))
                    {
                        return TB_OBMENO.Text;
                    }
                }
            }

            return Text;
        }

        private string Tastatur_Num(string Text)
        {
            System.Windows.Forms.TextBox TB_OBMENO = new System.Windows.Forms.TextBox();
            TB_OBMENO.Text = Text;

            using (OBMENOTastatur.TastaturNum tst = new OBMENOTastatur.TastaturNum(TB_OBMENO))
            {
                tst.ShowDialog();
                if (tst.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(TB_OBMENO.Text))
                    {
                        return TB_OBMENO.Text;
                    }
                }
            }

            return Text;
        }

        #endregion

        // --------------------------------------------------
        
        #region Helper

        /// <summary>
        /// Aktualisiert die BTN's im UI zum passenden Datensatz
        /// </summary>
        /// <param name="_Point"></param>
        private void UpdateBTN(LVI_Points _Point)
        {
            this.btn_Code.Content = _Point.Code;

            // This uses general format, so 1.5 shows as "1.5" until btn_Skale_Click rewrites it as
            // "1.50".
            btn_Skale.Content = string.Format(CultureInfo.InvariantCulture, "{0}", _Point.Scale);

            btn_Layer.Content = _Point.Layername;

            btn_Pic.Content = System.IO.Path.GetFileName(_Point.PathRelative_Pic);

            btn_Symbol.Content = System.IO.Path.GetFileName(_Point.PathRelative_Symbol);
        }

        /// <summary>
        /// Lädt eine vorhandene Punkte-Tabelle.
        /// Ist keine vorhanden, bleibt die Liste leer.
        /// </summary>
        private void LoadPoints()
        {
            // The list is cleared before the existence check, so a missing table file leaves it
            // empty.
            m_ListItems.Clear();

            // Wenn die Datei nicht existiert, dann Abbrechen
            if (!System.IO.File.Exists(m_clParentPage.m_Path_Points))
                return;

            // --------------------------------------------------

            // Punkte-Tabelle laden
            m_clPoints.LoadUserSymbolTableFromFile(m_clParentPage.m_Path_Points);

            // --------------------------------------------------

            // Wenn die Punkte-Tabelle nicht ist 'null', dann in die ListView-LVI laden
            if (m_clPoints != null)
            {
                foreach (KeyValuePair<string, CL_obmenoPointSymbol> item in m_clPoints.UserSymbolTable.Items)
                {
                    LVI_Points tmp = new LVI_Points();
                    tmp.Code = item.Value.Code;
                    tmp.Layername = item.Value.Layername;
                    // Only file names are kept in the list; the folder part is added again in
                    // btn_aport_Click when the table is saved.
                    tmp.PathRelative_Pic = System.IO.Path.GetFileName(item.Value.FullFileName_Pic);
                    tmp.PathRelative_Symbol = System.IO.Path.GetFileName(item.Value.FullFilename);
                    tmp.Scale = item.Value.Scale;

                    m_ListItems.Add(tmp);
                }
            }

            LV_Points.Items.Refresh();
        }

        /// <summary>
        /// Speichert den zu verarbeitenden Bild-Pfad in den Temp-Ordner, mit Dateiname.
        /// Zielpfade (ohne Dateiname) werden in eine Dictionary geschrieben.
        /// </summary>
        private void SavePicToTemp()
        {
            Util.Logger.writeToLogFile("INFO: SavePicToTemp");

            // --------------------------------------------------

            if (!Directory.Exists(m_clParentPage.m_csTempFolder))
            {
                Util.Logger.writeToLogFile("INFO: Create Temp-Folder");
                Directory.CreateDirectory(m_clParentPage.m_csTempFolder);
            }

            if (!Directory.Exists(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Pic)))
            {
                Util.Logger.writeToLogFile("INFO: Create Pic-Folder");
                Directory.CreateDirectory(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Pic));
            }

            // --------------------------------------------------

            // Neuer Bildname
            string csTemp = System.IO.Path.Combine(
                m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Pic, System.IO.Path.GetFileName(m_csFileName_Pic));

            // A name that is already used in the target folder, or already staged, gets a
            // timestamp before the extension. For example, "a.png" becomes
            // "a_yyyy-MM-dd_HH-mm-ss.png" with the current time filled in, so no existing picture
            // is overwritten.
            if (File.Exists(System.IO.Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Pic, System.IO.Path.GetFileName(m_csFileName_Pic))) ||
                File.Exists(csTemp))
            {
                csTemp = System.IO.Path.Combine(Path.GetDirectoryName(csTemp),
                    System.IO.Path.GetFileNameWithoutExtension(csTemp) + "_" +
                    DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") +
                    System.IO.Path.GetExtension(csTemp));

                // The collision rename is written back to m_clItem. This is why btn_aport_Click
                // stages files before it adds the item or copies its paths into the list entry;
                // otherwise the table would name a file that was never staged.
                m_clItem.PathRelative_Pic = Path.GetFileName(csTemp);
            }

            // --------------------------------------------------

            // Bsp:
            // <Temp>\<PointsFolder>\neuesBild.png

            try
            {
                // This overwrites an existing temp file. A failed copy is only logged, and the
                // pair is not queued, as SavePic would have nothing to move.
                File.Copy(m_csFileName_Pic, csTemp, true);
            }
            catch (System.Exception ex)
            {
                Util.Logger.writeToLogFile("ERROR: Copy Temp-Pic: " + ex.Message);
                return;
            }

            // --------------------------------------------------

            // Dictionary mit Quell- & Zielpfad hinzufügen
            m_csDicToCopyPic.Add(csTemp, System.IO.Path.Combine(
                m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Pic, System.IO.Path.GetFileName(csTemp)));
        }

        /// <summary>
        /// Speichert den zu verarbeitenden Symbol-Pfad in den Temp-Ordner, mit Dateiname.
        /// Zielpfade (ohne Dateiname) werden in eine Dictionary geschrieben.
        /// </summary>
        private void SaveSymbolToTemp()
        {
            Util.Logger.writeToLogFile("INFO: SaveSymbolToTemp");

            // --------------------------------------------------

            if (!Directory.Exists(m_clParentPage.m_csTempFolder))
            {
                Util.Logger.writeToLogFile("INFO: Create Temp-Folder");
                Directory.CreateDirectory(m_clParentPage.m_csTempFolder);
            }

            if (!Directory.Exists(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols)))
            {
                Util.Logger.writeToLogFile("INFO: Create Symbols-Folder");
                Directory.CreateDirectory(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols));
            }

            // --------------------------------------------------

            // Neuer Symbolname
            string csTmp = string.Empty;

            // This mirrors the prefix rule in btn_Symbol_Click, so the staged file and
            // PathRelative_Symbol carry the same "PS_" name.
            if (!System.IO.Path.GetFileName(m_csFileName_Symbol).StartsWith("PS_"))
                csTmp = System.IO.Path.Combine(
                m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols, "PS_" + System.IO.Path.GetFileName(m_csFileName_Symbol));
            else
                csTmp = System.IO.Path.Combine(
                m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols, System.IO.Path.GetFileName(m_csFileName_Symbol));

            // The collision check runs on the prefixed name, so "a.dxf" is tested as "PS_a.dxf" in
            // both the target folder and the temp folder. A hit appends the same timestamp pattern
            // as for pictures.
            if (File.Exists(System.IO.Path.Combine(m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Symbols, System.IO.Path.GetFileName(csTmp))) ||
                File.Exists(csTmp))
            {
                csTmp = System.IO.Path.Combine(Path.GetDirectoryName(csTmp),
                    System.IO.Path.GetFileNameWithoutExtension(csTmp) + "_" +
                    DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") +
                    System.IO.Path.GetExtension(csTmp));

                // As with pictures, the renamed symbol file name goes back into m_clItem, so the
                // list entry and the staged file carry the same name.
                m_clItem.PathRelative_Symbol = Path.GetFileName(csTmp);
            }

            // --------------------------------------------------

            // Bsp:
            // <Temp>\<SymbolsFolder>\PS_neuesSymbol.dxf

            try
            {
                File.Copy(m_csFileName_Symbol, csTmp, true);
            }
            catch (System.Exception ex)
            {
                Util.Logger.writeToLogFile("ERROR: Copy Temp-Symbol: " + ex.Message);
                return;
            }

            // --------------------------------------------------

            // Dictionary mit Quell- & Zielpfad hinzufügen
            m_csDicToCopySymbol.Add(csTmp, System.IO.Path.Combine(
                m_clParentPage.m_csUserSymbolPath, m_clParentPage.m_csFolderName_Point_Symbols, System.IO.Path.GetFileName(csTmp)));
        }

        // --------------------------------------------------

        /// <summary>
        /// Verarbeitet die m_csListToDelPic, die m_csDicToCopyPic
        /// legt das Verzeichnis an, wenn es nicht vorhanden ist.
        /// löscht die Dateien wenn nötig.
        /// Verschiebt die Bilder.
        /// </summary>
        private bool SavePic()
        {
            Util.Logger.writeToLogFile("INFO: SavePic");

            if (!Directory.Exists(m_clParentPage.m_Path_PointsPic))
            {
                Util.Logger.writeToLogFile("INFO: Create Folder");
                Directory.CreateDirectory(m_clParentPage.m_Path_PointsPic);
            }
            
            // --------------------------------------------------

            // Bilder löschen
            Util.Logger.writeToLogFile("INFO: Delete Pictures");
            // Deletions run before moves. File.Move does not overwrite, so a destination name
            // freed by a queued deletion must be empty before the move loop starts.
            foreach (string one in m_csListToDelPic)
            {
                if (File.Exists(one))
                    File.Delete(one);
            }

            m_csListToDelPic.Clear();

            // --------------------------------------------------

            Util.Logger.writeToLogFile("INFO: Move Pic");
            foreach (KeyValuePair<string, string> one in m_csDicToCopyPic.ToList())
            {
                // Bild aus dem Temp-Ordner in den Zielordner verschieben
                try
                {
                    File.Move(one.Key, one.Value);
                    m_csDicToCopyPic.Remove(one.Key);
                }
                catch (System.Exception ex)
                {
                    Util.Logger.writeToLogFile("ERROR: Move Pic: " + ex.Message);
                }
            }
            
            // --------------------------------------------------

            // A picture that could not be moved stays queued in the temp folder, and false keeps
            // btn_aport selected for another try.
            if (m_csDicToCopyPic.Count > 0)
                return false;

            try
            {
                // Temp Ordner und alle Unterordner löschen
                if (Directory.Exists(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Pic)))
                    Directory.Delete(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Pic), true);

                // The queue is cleared only once the temp subfolder is gone. If the deletion
                // throws, false is returned with the queue kept, which keeps btn_aport selected.
                m_csDicToCopyPic.Clear();

                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Verarbeitet die m_csListToDelSymbol, die m_csDicToCopySymbol
        /// legt das Verzeichnis an, wenn es nicht vorhanden ist.
        /// löscht die Dateien wenn nötig.
        /// Verschiebt die Symbole.
        /// </summary>
        private bool SaveSymbol()
        {
            Util.Logger.writeToLogFile("INFO: SaveSymbol");

            if (!Directory.Exists(m_clParentPage.m_Path_PointsSymbol))
            {
                Util.Logger.writeToLogFile("INFO: Create Folder");
                Directory.CreateDirectory(m_clParentPage.m_Path_PointsSymbol);
            }
            
            // --------------------------------------------------

            // Symbole löschen
            Util.Logger.writeToLogFile("INFO: Delete Symbols");
            // Deletions run before moves for the same reason as in SavePic: File.Move does not
            // overwrite an existing destination.
            foreach (string one in m_csListToDelSymbol)
            {
                if (File.Exists(one))
                    File.Delete(one);
            }

            m_csListToDelSymbol.Clear();

            // --------------------------------------------------

            Util.Logger.writeToLogFile("INFO: Move Symbols");
            foreach (KeyValuePair<string, string> one in m_csDicToCopySymbol.ToList())
            {
                // Symbol aus dem Temp-Ordner in den Zielordner verschieben
                try
                {
                    File.Move(one.Key, one.Value);
                    m_csDicToCopySymbol.Remove(one.Key);
                }
                catch (System.Exception ex)
                {
                    Util.Logger.writeToLogFile("ERROR: Move Symbols: " + ex.Message);
                }
            }
            
            // --------------------------------------------------

            // As with pictures, a symbol that could not be moved stays queued and false is returned.
            if (m_csDicToCopySymbol.Count > 0)
                return false;

            try
            {
                // Temp Ordner und alle Unterordner löschen
                if (Directory.Exists(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols)))
                    Directory.Delete(System.IO.Path.Combine(m_clParentPage.m_csTempFolder, m_clParentPage.m_csFolderName_Point_Symbols), true);

                // The queue is cleared only after the temp subfolder is removed; a failure returns
                // false and keeps the queue.
                m_csDicToCopySymbol.Clear();

                return true;
            }
            catch { return false; }
        }

        // --------------------------------------------------

        /// <summary>
        /// Überprüft, ob alle Felder der aktuellen Symboldefinition gefüllt sind
        /// </summary>
        /// <returns>true if successful</returns>
        private bool CheckNewSymbol()
        {
            // An entry counts as complete only when all five buttons show non-empty text.
            bool ereg = true;

            if (btn_Code.Content.ToString() == string.Empty)
                ereg = false;

            if (btn_Symbol.Content.ToString() == string.Empty)
                ereg = false;

            if (btn_Pic.Content.ToString() == string.Empty)
                ereg = false;

            if (btn_Skale.Content.ToString() == string.Empty)
                ereg = false;

            if (btn_Layer.Content.ToString() == string.Empty)
                ereg = false;

            // Wenn es leere Felder gibt, dann eine Fehlermeldung anzeigen, 
            // dass alle Felder vorhanden sein müssen.
            if (!ereg)
            {
                using (ObmenoMessageBox msg =
                    new ObmenoMessageBox(MsgTitle.Hinweis, ButLayout.Ohne_Buttons,
                            "Das Symbol ist nicht vollständig definiert. " + '\n' + '\n' +
                            "Bitte überprüfen sie ihre Eingaben",
                            new System.Drawing.Point(0, 0), new System.Drawing.Size(720, 560)))
                {
                    msg.ShowDialog();
                }
            }

            return ereg;
        }

        /// <summary>
        /// Überprüft, ob die geladene Änderung auch Änderungen mit sich führt
        /// </summary>
        /// <returns></returns>
        private bool CheckForModify()
        {
            // No snapshot means a new entry is being built, so every field change counts as a
            // modification, as do changes not yet saved or a chosen file (m_bToSave). Otherwise
            // all five fields are compared, with Scale compared as an exact double.
            if (m_clItem_ToCheck == null || m_bToSave)
                return true;

            // Wenn Werte gleich, dann 'false', andern-falls 'true' zurückgeben
            if (m_clItem.Code == m_clItem_ToCheck.Code &&
                m_clItem.Layername == m_clItem_ToCheck.Layername &&
                m_clItem.PathRelative_Pic == m_clItem_ToCheck.PathRelative_Pic &&
                m_clItem.PathRelative_Symbol == m_clItem_ToCheck.PathRelative_Symbol &&
                m_clItem.Scale == m_clItem_ToCheck.Scale)
                return false;

            return true;
        }

        #endregion

        // --------------------------------------------------

        #region ListView-LVI

        /// <summary>
        /// LVI für ListView 
        /// </summary>
        public class LVI_Points : CL_obmenoPointSymbol
        {
            /// <summary>
            /// Only the five fields the page edits and shows are copied; other state inherited from
            /// CL_obmenoPointSymbol stays at its default. The save path builds table entries
            /// through this method, so only these fields reach the file.
            /// </summary>
            public LVI_Points CloneLVI()
            {
                LVI_Points clNeu = new LVI_Points();
                clNeu.Code = this.Code;
                clNeu.Layername = this.Layername;
                clNeu.PathRelative_Pic = this.PathRelative_Pic;
                clNeu.PathRelative_Symbol = this.PathRelative_Symbol;
                clNeu.Scale = this.Scale;
                return clNeu;
            }
        }

        #endregion
    }
}
