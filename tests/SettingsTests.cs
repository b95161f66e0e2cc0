/*
 * Saves settings under a second document name, then creates, edits and saves the test drawing's
 * entry, reads it back and saves again, checking that both entries remain and the test drawing's
 * is neither lost nor duplicated.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Consulting.C3D.ExportForConstruction;
using Xunit;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ExportForConstruction.Tests
{
    public class SettingsTests
    {
        private readonly Document doc = TestDrawing.Open();

        [Fact]
        public void EachDrawingsEntryComesBackAndTheOthersAreKept()
        {
            // Same database under another name, so only the name tells the two entries apart.
            Acad.DocumentManager.MdiActiveDocument = new Document(doc.Name.Replace("Access Road", "Other"), doc.Database);
            XMLUtils.UpdateXMLFileContents(null, null, Commands.ReadDrawingExport());
            Acad.DocumentManager.MdiActiveDocument = doc;
            DrawingExport dwg = Commands.ReadDrawingExport();
            // A drawing with no entry yet gets the defaults, whose current corridor is Test.
            Assert.Equal("Test", dwg.CurrentCorridor);
            dwg.CurrentCorridor = "Access Road";
            dwg.Corridors.Add(new XMLCorridor { Name = "Access Road", FeatureLine = new List<string> { "ETW" } });
            dwg.UseExistingAutoCADLayer = true;
            dwg.AutoCADLayer = "SETOUT";
            XMLUtils.UpdateXMLFileContents(null, null, dwg);

            XMLUtils.dwgs.Clear();
            dwg = Commands.ReadDrawingExport();
            Assert.Equal("Access Road", dwg.CurrentCorridor);
            Assert.Equal("ETW", Assert.Single(Assert.Single(dwg.Corridors).FeatureLine));
            Assert.True(dwg.UseExistingAutoCADLayer);
            Assert.Equal("SETOUT", dwg.AutoCADLayer);

            XMLUtils.UpdateXMLFileContents(null, null, dwg);
            XMLUtils.ReadXMLFileContents();
            // Two entries: the one saved under the other name and this drawing's.
            Assert.Equal(2, XMLUtils.dwgs.Count);
            Assert.Single(XMLUtils.dwgs, entry => entry.DrawingName == doc.Name);
        }
    }
}
