/*
 * Turns Civil 3D corridor and site feature lines into AutoCAD 3D polylines, driven by WinForms
 * controls that the caller assigns through the static properties at the end. GetBaseObjects fills
 * the shared document and transaction-manager fields. The list boxes, check box and combo box must
 * be assigned before either export method runs. Both export methods work inside a caller-supplied
 * open transaction and add each new polyline's id to two caller-owned collections. Each polyline's
 * layer comes from the chosen combo entry or from the feature line style's plan display layer.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Xml.Serialization;
using WinForms = System.Windows.Forms;


namespace Autodesk.Consulting.C3D.ExportForConstruction
{
    public static class C3DFunctions
    {
        public static Document AcadDoc;
        public static CivilDocument CivilDoc;
        public static Autodesk.AutoCAD.DatabaseServices.TransactionManager TM;
        private static CheckedListBox lstCorridorFeatureLines, lstSiteFeatureLines;
        private static CheckBox chkLayer;
        private static ComboBox cmbLayer;

        /// <summary>
        /// Returns false rather than throwing when any lookup fails; with no active document,
        /// AcadDoc is null and reading its TransactionManager throws, which is caught. Fields
        /// assigned before the failure keep their new values.
        /// </summary>
        public static bool GetBaseObjects()
        {
            try
            {
                AcadDoc = Acad.DocumentManager.MdiActiveDocument;//Get the app Application
                CivilDoc = CivilApplication.ActiveDocument;//Get the civil documnent
                TM = AcadDoc.TransactionManager;////get the transaction
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// For each checked list entry, scans every baseline's main feature line collections for a
        /// code name equal to the entry text (exact, case-sensitive). Every corridor feature line
        /// under a matching code may yield several polylines. An entry that matches no code adds
        /// nothing.
        /// </summary>
        public static void ExportCorridorFeatureLines(ObjectIdCollection polysToJoin, ObjectIdCollection oIDsToClone, Transaction trans, Corridor corr)
        {
            string featureLineName = "";

            for (int i = 0; i < lstCorridorFeatureLines.Items.Count; i++)
            {
                if (lstCorridorFeatureLines.GetItemCheckState(i) == CheckState.Checked)
                {
                    // Set the Baseline to only export checked codes
                    featureLineName = lstCorridorFeatureLines.Items[i].ToString();

                    foreach (Baseline BaseLn in corr.Baselines)
                    {
                        foreach (FeatureLineCollection FLnCol in BaseLn.MainBaselineFeatureLines.FeatureLineCollectionMap)
                        {
                            if (FLnCol.FeatureLineCodeInfo.CodeName == featureLineName)
                            {
                                foreach (CorridorFeatureLine crrFL in FLnCol)
                                {
                                    ObjectIdCollection ids = crrFL.ExportAsPolyline3dCollection();

                                    foreach (ObjectId oid in ids)
                                    {
                                        polysToJoin.Add(oid);
                                        oIDsToClone.Add(oid);
                                        // ObjectId.GetObject opens through the top transaction, so
                                        // this relies on the caller's transaction being the active
                                        // top one.
                                        Polyline3d pl3d = (Polyline3d)oid.GetObject(OpenMode.ForWrite);

                                        // Convert.ToString turns a null selection into an empty
                                        // string, so with the box ticked but nothing selected the
                                        // style layer is used instead.
                                        if ((chkLayer.Checked == true) && (System.Convert.ToString(cmbLayer.SelectedItem) != ""))
                                        {
                                            pl3d.Layer = cmbLayer.SelectedItem.ToString();
                                        }
                                        else
                                        {

                                            // The style is read for each exported polyline, so a
                                            // feature line split into three polylines reads the
                                            // same style three times.
                                            FeatureLineStyle fs = (FeatureLineStyle)trans.GetObject(crrFL.StyleId, OpenMode.ForRead);
                                            pl3d.Layer = fs.GetFeatureLineDisplayStylePlan().Layer;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Site feature lines are matched by Name, not code, so two site lines sharing a checked
        /// name each produce a polyline. acBlkTblRec must already be open for write, since new
        /// entities are appended to it.
        /// </summary>
        public static void ExportSiteFeatureLines(ObjectIdCollection polysToJoin, ObjectIdCollection oIDsToClone, Transaction trans, BlockTableRecord acBlkTblRec, Autodesk.Civil.DatabaseServices.Site site)
        {
            string featureLineName = "";

            for (int i = 0; i < lstSiteFeatureLines.Items.Count; i++)
            {
                if (lstSiteFeatureLines.GetItemCheckState(i) == CheckState.Checked)
                {
                    featureLineName = lstSiteFeatureLines.Items[i].ToString();

                    foreach (ObjectId FLnID in site.GetFeatureLineIds())
                    {
                        FeatureLine FLn = (FeatureLine)trans.GetObject(FLnID, OpenMode.ForRead);

                        if (FLn.Name == featureLineName)
                        {
                            Point3dCollection p3DColl = FLn.GetPoints(Autodesk.Civil.FeatureLinePointType.AllPoints);
                            Polyline3d pl3d = new Polyline3d();
                            pl3d.SetDatabaseDefaults();
                            // The polyline is appended and registered before any vertex is added,
                            // because AppendVertex needs a database-resident polyline.
                            acBlkTblRec.AppendEntity(pl3d);
                            trans.AddNewlyCreatedDBObject(pl3d, true);

                            for (int j = 0; j < p3DColl.Count; j++)
                            {
                                // Vertices follow the order of AllPoints, which includes both
                                // elevation and PI points.
                                PolylineVertex3d plPt = new PolylineVertex3d(p3DColl[j]);
                                pl3d.AppendVertex(plPt);
                                trans.AddNewlyCreatedDBObject(plPt, true);
                            }

                            // The ObjectId is valid here only because the polyline was appended
                            // above.
                            polysToJoin.Add(pl3d.ObjectId);
                            oIDsToClone.Add(pl3d.ObjectId);

                            if ((chkLayer.Checked == true) && (System.Convert.ToString(cmbLayer.SelectedItem) != ""))
                            {
                                pl3d.Layer = cmbLayer.SelectedItem.ToString();
                            }
                            else
                            {

                                FeatureLineStyle fs = (FeatureLineStyle)trans.GetObject(FLn.StyleId, OpenMode.ForRead);
                                pl3d.Layer = fs.GetFeatureLineDisplayStylePlan().Layer;
                            }
                        }
                    }
                }
            }

        }
         /// <summary>
         /// These properties assign the controls that both export methods read. If a control is
         /// left unassigned, the export methods throw on first access.
         /// </summary>
         public static CheckedListBox LstCorridorFeatureLines { get => lstCorridorFeatureLines; set => lstCorridorFeatureLines = value; }
        public static CheckedListBox LstSiteFeatureLines { get => lstSiteFeatureLines; set => lstSiteFeatureLines = value; }
        public static CheckBox ChkLayer { get => chkLayer; set => chkLayer = value; }
        public static ComboBox CmbLayer { get => cmbLayer; set => cmbLayer = value; }
    }
}
