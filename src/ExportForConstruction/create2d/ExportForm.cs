/*
 * Lists the active drawing's corridors, sites and layers, preselects them from the drawing's saved
 * settings, and refills the feature line lists with saved names ticked whenever a corridor or site
 * is chosen. On Export it writes the choices back into the settings, hands its lists and layer
 * controls to C3DFunctions, exports the selected corridor's and site's feature lines, saves, and
 * closes with OK. Every object is read through the command's transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Consulting.C3D.ExportForConstruction
{
    public class ExportForm : Form
    {
        private readonly ComboBox cmbCorridors = NewComboBox("cmbCorridors");
        private readonly ComboBox cmbSites = NewComboBox("cmbSites");
        private readonly ComboBox cmbLayer = NewComboBox("cmbLayer");
        private readonly CheckedListBox lstCorridorFeatureLines = new CheckedListBox { Name = "lstCorridorFeatureLines", CheckOnClick = true, Width = 220 };
        private readonly CheckedListBox lstSiteFeatureLines = new CheckedListBox { Name = "lstSiteFeatureLines", CheckOnClick = true, Width = 220 };
        private readonly CheckBox chkLayer = new CheckBox { Name = "chkLayer", Text = "Use existing AutoCAD layer", AutoSize = true };
        private readonly Button btnExport = new Button { Name = "btnExport", Text = "Export" };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
        /// <summary>
        /// Belongs to the command, which commits or discards it; the form only reads objects
        /// through it, so it must stay open while the form is shown.
        /// </summary>
        private readonly Transaction trans;
        private readonly DrawingExport dwg;

        public ExportForm(Transaction trans, DrawingExport dwg)
        {
            this.trans = trans;
            this.dwg = dwg;
            Text = "Export for Construction";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AcceptButton = btnExport;
            CancelButton = btnCancel;
            // Two columns fill row by row, pairing corridor controls on the left with site
            // controls on the right, then the tick box beside its layer list and Export beside
            // Cancel.
            TableLayoutPanel pnlLayout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true };
            pnlLayout.Controls.AddRange(new Control[] { new Label { Text = "Corridor" }, new Label { Text = "Site" }, cmbCorridors, cmbSites, lstCorridorFeatureLines, lstSiteFeatureLines, chkLayer, cmbLayer, btnExport, btnCancel });
            Controls.Add(pnlLayout);

            // Handlers go on before the combo boxes are filled and preselected, so the SelectItem
            // calls below fire them and fill the feature line lists for the opening selection.
            cmbCorridors.SelectedIndexChanged += CmbCorridors_SelectedIndexChanged;
            cmbSites.SelectedIndexChanged += CmbSites_SelectedIndexChanged;
            btnExport.Click += BtnExport_Click;

            // Item i of each combo box matches position i in its id collection; SelectedCorridor
            // and SelectedSite rely on this to map a selection back to an id.
            foreach (ObjectId id in C3DFunctions.CivilDoc.CorridorCollection)
            {
                cmbCorridors.Items.Add(((Corridor)trans.GetObject(id, OpenMode.ForRead)).Name);
            }
            foreach (ObjectId id in C3DFunctions.CivilDoc.GetSiteIds())
            {
                cmbSites.Items.Add(((Autodesk.Civil.DatabaseServices.Site)trans.GetObject(id, OpenMode.ForRead)).Name);
            }
            // The empty first entry means no layer; for the example drawing the list reads "", 0,
            // C-CROWN, C-EDGE, S-PAD, S-DITCH, SETOUT.
            cmbLayer.Items.Add("");
            foreach (ObjectId id in (LayerTable)trans.GetObject(C3DFunctions.AcadDoc.Database.LayerTableId, OpenMode.ForRead))
            {
                cmbLayer.Items.Add(((LayerTableRecord)trans.GetObject(id, OpenMode.ForRead)).Name);
            }

            SelectItem(cmbCorridors, dwg.CurrentCorridor);
            SelectItem(cmbSites, dwg.CurrentSite);
            SelectItem(cmbLayer, dwg.AutoCADLayer);
            chkLayer.Checked = dwg.UseExistingAutoCADLayer;
        }

        /// <summary>
        /// Read afresh on each use; callers reach it only with an item selected, because index -1
        /// is outside the collection.
        /// </summary>
        private Corridor SelectedCorridor => (Corridor)trans.GetObject(C3DFunctions.CivilDoc.CorridorCollection[cmbCorridors.SelectedIndex], OpenMode.ForRead);

        private Autodesk.Civil.DatabaseServices.Site SelectedSite => (Autodesk.Civil.DatabaseServices.Site)trans.GetObject(C3DFunctions.CivilDoc.GetSiteIds()[cmbSites.SelectedIndex], OpenMode.ForRead);

        private static ComboBox NewComboBox(string name) => new ComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };

        /// <summary>
        /// Picks the saved name, else the first item when the name is missing, else leaves -1 when
        /// the box is empty: saved "Access Road" gives 0, an unknown name also gives 0, and a saved
        /// "" matches the empty first layer entry.
        /// </summary>
        private static void SelectItem(ComboBox cmb, string item)
        {
            int index = cmb.Items.IndexOf(item);
            cmb.SelectedIndex = index < 0 && cmb.Items.Count > 0 ? 0 : index;
        }

        /// <summary>
        /// Refills from scratch, so ticks from an earlier selection are dropped; Distinct lists a
        /// name once even when several baselines carry it, and a null saved list ticks nothing. The
        /// example corridor's Crown, ETW, Crown, ETW become Crown, ETW.
        /// </summary>
        private static void FillFeatureLines(CheckedListBox lst, IEnumerable<string> names, List<string> checkedNames)
        {
            lst.Items.Clear();
            foreach (string name in names.Distinct())
            {
                lst.Items.Add(name, checkedNames != null && checkedNames.Contains(name));
            }
        }

        private void CmbCorridors_SelectedIndexChanged(object sender, EventArgs e)
        {
            IEnumerable<string> codes = SelectedCorridor.Baselines.Cast<Baseline>()
                .SelectMany(baseLn => baseLn.MainBaselineFeatureLines.FeatureLineCollectionMap.Cast<FeatureLineCollection>())
                .Select(fLnCol => fLnCol.FeatureLineCodeInfo.CodeName);
            FillFeatureLines(lstCorridorFeatureLines, codes, dwg.Corridors.Find(corridor => corridor.Name == cmbCorridors.Text)?.FeatureLine);
        }

        private void CmbSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            IEnumerable<string> names = SelectedSite.GetFeatureLineIds().Cast<ObjectId>()
                .Select(fLnId => ((FeatureLine)trans.GetObject(fLnId, OpenMode.ForRead)).Name);
            FillFeatureLines(lstSiteFeatureLines, names, dwg.Sites.Find(xmlSite => xmlSite.Name == cmbSites.Text)?.FeatureLine);
        }

        /// <summary>
        /// Settings are updated first, then the controls handed over are where the exports read the
        /// ticks and the layer choice; both id collections start empty and are shared by the two
        /// exports.
        /// </summary>
        private void BtnExport_Click(object sender, EventArgs e)
        {
            dwg.CurrentCorridor = cmbCorridors.Text;
            dwg.CurrentSite = cmbSites.Text;
            dwg.UseExistingAutoCADLayer = chkLayer.Checked;
            dwg.AutoCADLayer = cmbLayer.Text;
            C3DFunctions.LstCorridorFeatureLines = lstCorridorFeatureLines;
            C3DFunctions.LstSiteFeatureLines = lstSiteFeatureLines;
            C3DFunctions.ChkLayer = chkLayer;
            C3DFunctions.CmbLayer = cmbLayer;
            ObjectIdCollection polysToJoin = new ObjectIdCollection();
            ObjectIdCollection oIDsToClone = new ObjectIdCollection();
            if (cmbCorridors.SelectedIndex >= 0)
            {
                XMLCorridor corridor = dwg.Corridors.Find(xmlCorridor => xmlCorridor.Name == cmbCorridors.Text);
                if (corridor == null)
                {
                    corridor = new XMLCorridor { Name = cmbCorridors.Text };
                    dwg.Corridors.Add(corridor);
                }
                corridor.FeatureLine = lstCorridorFeatureLines.CheckedItems.Cast<string>().ToList();
                C3DFunctions.ExportCorridorFeatureLines(polysToJoin, oIDsToClone, trans, SelectedCorridor);
            }
            if (cmbSites.SelectedIndex >= 0)
            {
                XMLSite site = dwg.Sites.Find(xmlSite => xmlSite.Name == cmbSites.Text);
                if (site == null)
                {
                    site = new XMLSite { Name = cmbSites.Text };
                    dwg.Sites.Add(site);
                }
                site.FeatureLine = lstSiteFeatureLines.CheckedItems.Cast<string>().ToList();
                BlockTableRecord acBlkTblRec = (BlockTableRecord)trans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(C3DFunctions.AcadDoc.Database), OpenMode.ForWrite);
                C3DFunctions.ExportSiteFeatureLines(polysToJoin, oIDsToClone, trans, acBlkTblRec, SelectedSite);
            }
            XMLUtils.UpdateXMLFileContents(cmbCorridors, cmbSites, dwg);
            // Setting DialogResult closes the modal dialog and makes ShowDialog return OK, so the
            // command commits; Cancel closes it with neither export nor save.
            DialogResult = DialogResult.OK;
        }
    }
}
