/*
 * Exercises the two export routines without the dialog: each test ticks one name in lists it
 * builds itself, sets them with the layer controls on C3DFunctions as the dialog would, and
 * exports the drawing's first corridor and first site in one committed transaction. Every export
 * then checks that both id collections match and hold one id per model-space polyline.
 */
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Consulting.C3D.ExportForConstruction;
using ExportForConstruction.Example;
using Xunit;

namespace ExportForConstruction.Tests
{
    public class ExportTests
    {
        private readonly ObjectIdCollection polysToJoin = new ObjectIdCollection();
        private readonly ObjectIdCollection oIDsToClone = new ObjectIdCollection();
        private readonly Document doc = TestDrawing.Open();

        /// <summary>
        /// One list of all four names serves both exports; a name the corridor or site lacks
        /// matches nothing, and null ticks none.
        /// </summary>
        private static CheckedListBox List(string checkedName)
        {
            CheckedListBox lst = new CheckedListBox();
            foreach (string name in new[] { "Crown", "ETW", "Pad", "Ditch" })
            {
                lst.Items.Add(name, name == checkedName);
            }
            return lst;
        }

        private void Export(string corridorCode, string siteName, bool useLayer = false, string layer = "")
        {
            C3DFunctions.LstCorridorFeatureLines = List(corridorCode);
            C3DFunctions.LstSiteFeatureLines = List(siteName);
            C3DFunctions.ChkLayer = new CheckBox { Checked = useLayer };
            // A null layer leaves nothing selected in the combo box.
            C3DFunctions.CmbLayer = new ComboBox { Items = { "", "SETOUT" }, SelectedItem = layer };
            CivilDocument civilDoc = CivilDocument.GetCivilDocument(doc.Database);
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForWrite);
                C3DFunctions.ExportCorridorFeatureLines(polysToJoin, oIDsToClone, trans, (Corridor)civilDoc.CorridorCollection[0].GetObject(OpenMode.ForRead));
                C3DFunctions.ExportSiteFeatureLines(polysToJoin, oIDsToClone, trans, modelSpace, (Site)civilDoc.GetSiteIds()[0].GetObject(OpenMode.ForRead));
                trans.Commit();
            }
            Assert.Equal(polysToJoin, oIDsToClone);
            Assert.Equal(polysToJoin.Count, Program.ModelSpacePolylines(doc).Count());
        }

        [Fact]
        public void CorridorExportMakesPolylinesOfTheTickedCodeOnEveryBaseline()
        {
            Export("Crown", null);

            // Crown occurs once on each baseline, so two polylines come out, at y 0 and y 100,
            // with three vertices each.
            Assert.Equal(new[] { "C-CROWN: (0,0,50) (50,0,51) (100,0,52.5)", "C-CROWN: (0,100,50) (50,100,51) (100,100,52.5)" }, Program.ModelSpacePolylines(doc));
        }

        [Fact]
        public void SiteExportMakesAPolylineThroughEveryPointOfTheTickedFeatureLine()
        {
            Export(null, "Pad");

            // The closing point repeats the first and is kept.
            Assert.Equal("S-PAD: (20,20,53) (40,20,53) (40,35,53) (20,20,53)", Assert.Single(Program.ModelSpacePolylines(doc)));
        }

        /// <summary>
        /// Each case exports two crown polylines and the pad, three in all; SETOUT applies only
        /// when ticked, and ticked with an empty or absent choice falls back to each style's layer.
        /// </summary>
        [Theory]
        [InlineData(true, "SETOUT", "SETOUT SETOUT SETOUT")]
        [InlineData(false, "SETOUT", "C-CROWN C-CROWN S-PAD")]
        [InlineData(true, "", "C-CROWN C-CROWN S-PAD")]
        [InlineData(true, null, "C-CROWN C-CROWN S-PAD")]
        public void BothExportsUseTheChosenLayerOnlyWhenTickedAndNotEmpty(bool useLayer, string layer, string expected)
        {
            Export("Crown", "Pad", useLayer, layer);

            Assert.Equal(expected, string.Join(" ", Program.ModelSpacePolylines(doc).Select(pl3d => pl3d.Split(':')[0])));
        }
    }
}
