/*
 * Runs the export command: it stops when the drawing's base objects cannot be gathered, otherwise
 * loads this drawing's saved settings and shows the export dialog within one transaction,
 * committing only if the dialog returns OK.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Consulting.C3D.ExportForConstruction
{
    public static class Commands
    {
        [CommandMethod("ExportForConstruction")]
        public static void ExportForConstruction()
        {
            if (!C3DFunctions.GetBaseObjects())
            {
                return;
            }

            using (Transaction trans = C3DFunctions.TM.StartTransaction())
            using (ExportForm frmExport = new ExportForm(trans, ReadDrawingExport()))
            {
                if (frmExport.ShowDialog() == DialogResult.OK)
                {
                    trans.Commit();
                }
            }
        }

        internal static DrawingExport ReadDrawingExport()
        {
            XMLUtils.CreateXMLFile(XMLUtils.xmlFile, "ArrayOfDrawingExport");
            XMLUtils.ReadXMLFileContents();
            // Settings are looked up by document name; a drawing with no entry yet gets a fresh
            // default object.
            DrawingExport dwg = XMLUtils.Select_XMLNode(ref XMLUtils.dwgs, "DrawingName", XMLUtils.oDocument.Name);
            if (dwg == null)
            {
                XMLUtils.InitialiseObject();
                dwg = XMLUtils.dwg;
            }
            return dwg;
        }
    }
}
