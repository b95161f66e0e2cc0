using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Consulting.C3D.ExportForConstruction;
using ExportForConstruction.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportForConstruction.Tests
{
    // The example's drawing, made the active document in a folder of its own.
    internal static class TestDrawing
    {
        internal static Document Open(bool withSettings = false)
        {
            Document doc = Program.OpenDrawing(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            if (withSettings)
            {
                KeepSettingsBeside(doc);
            }
            return doc;
        }

        // XMLUtils takes the active document when it is first used, so it is reached only once one is active.
        private static void KeepSettingsBeside(Document doc)
        {
            XMLUtils.oDocument = doc;
            XMLUtils.xmlFile = Path.Combine(Path.GetDirectoryName(doc.Name), "ExportForConstruction.xml");
        }
    }
}
