using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using ExportForConstruction.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExportForConstruction.Tests
{
    // The example's drawing, made the active document in a folder of its own.
    internal static class TestDrawing
    {
        internal static Document Open()
        {
            // Each call uses a new random folder name under the temp path.
            return Program.OpenDrawing(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }
    }
}
