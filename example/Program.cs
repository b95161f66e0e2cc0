// Stands in for Civil 3D: opens a drawing, runs the command as a user would, then shows model space.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Consulting.C3D.ExportForConstruction;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ExportForConstruction.Example
{
    public static class Program
    {
        public static void Main()
        {
            // The drawing goes under the user's Personal folder; OpenDrawing also makes it the
            // active document, which the command needs, since corridor polylines are added to the
            // active document's model space.
            Document doc = OpenDrawing(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ExportForConstruction"));

            // Blocks while the modal dialog is open; after Cancel nothing is exported and the loop
            // below prints nothing.
            Commands.ExportForConstruction();

            foreach (string pl3d in ModelSpacePolylines(doc))
            {
                Console.WriteLine("3D polyline on " + pl3d);
            }
        }

        // Corridor "Access Road": codes Crown and ETW (two lines) on each of its two baselines.
        // Site "Building Site": feature lines Pad and Ditch. Each style on a layer of its own.
        public static Document OpenDrawing(string folder)
        {
            // CreateDirectory does nothing when the folder already exists, so reruns reuse it.
            Directory.CreateDirectory(folder);
            Database db = new Database();
            LayerTable layers = (LayerTable)db.LayerTableId.GetObject(OpenMode.ForWrite);
            // The database already holds layer 0, so the table ends up 0, C-CROWN, C-EDGE, S-PAD,
            // S-DITCH, SETOUT; no style uses SETOUT, so it is only there to be chosen as an
            // existing layer.
            foreach (string layer in new[] { "C-CROWN", "C-EDGE", "S-PAD", "S-DITCH", "SETOUT" })
            {
                layers.Add(new LayerTableRecord { Name = layer });
            }
            // A style's plan layer is where its exported polylines go unless the dialog picks an
            // existing layer, as ExportTests expects.
            ObjectId crown = new FeatureLineStyle("C-CROWN").ObjectId;
            ObjectId edge = new FeatureLineStyle("C-EDGE").ObjectId;

            Corridor road = new Corridor("Access Road");
            // y takes 0 and then 100, giving two baselines; the crown runs along y and the edges
            // at y minus and plus 3.5, so ETW yields four polylines in all.
            for (int y = 0; y <= 100; y += 100)
            {
                Baseline baseline = new Baseline();
                baseline.MainBaselineFeatureLines.FeatureLineCollectionMap.Add(new FeatureLineCollection("Crown") { new CorridorFeatureLine(crown, new Point3d(0, y, 50), new Point3d(50, y, 51), new Point3d(100, y, 52.5)) });
                baseline.MainBaselineFeatureLines.FeatureLineCollectionMap.Add(new FeatureLineCollection("ETW")
                {
                    new CorridorFeatureLine(edge, new Point3d(0, y - 3.5, 49.9), new Point3d(100, y - 3.5, 52.4)),
                    new CorridorFeatureLine(edge, new Point3d(0, y + 3.5, 49.9), new Point3d(100, y + 3.5, 52.4))
                });
                road.Baselines.Add(baseline);
            }
            CivilDocument civilDoc = CivilDocument.GetCivilDocument(db);
            // Only the ObjectId is kept; the dialog gets the corridor back from it through the
            // transaction.
            civilDoc.CorridorCollection.Add(road.ObjectId);

            Site site = new Site("Building Site");
            // Pad ends on its first point, closing the outline; all four points survive export, as
            // tested.
            site.GetFeatureLineIds().Add(new FeatureLine("Pad", new FeatureLineStyle("S-PAD").ObjectId, new Point3d(20, 20, 53), new Point3d(40, 20, 53), new Point3d(40, 35, 53), new Point3d(20, 20, 53)).ObjectId);
            site.GetFeatureLineIds().Add(new FeatureLine("Ditch", new FeatureLineStyle("S-DITCH").ObjectId, new Point3d(15, 15, 52), new Point3d(45, 15, 51.5)).ObjectId);
            civilDoc.GetSiteIds().Add(site.ObjectId);

            // The document name is the full path of Access Road.dwg inside the folder, and saved
            // settings are matched on it, per SettingsTests.
            Document doc = new Document(Path.Combine(folder, "Access Road.dwg"), db);
            Acad.DocumentManager.MdiActiveDocument = doc;
            return doc;
        }

        // Each 3D polyline of model space as its layer and vertices.
        public static IEnumerable<string> ModelSpacePolylines(Document doc)
        {
            // Entities come out in append order and the query runs anew on each enumeration, so a
            // later Count() sees newly exported polylines; a crown polyline on the first baseline
            // reads C-CROWN: (0,0,50) (50,0,51) (100,0,52.5).
            BlockTableRecord modelSpace = (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(doc.Database).GetObject(OpenMode.ForRead);
            return modelSpace.Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForRead)).OfType<Polyline3d>()
                .Select(pl3d => pl3d.Layer + ": " + string.Join(" ", pl3d.Cast<ObjectId>().Select(id => ((PolylineVertex3d)id.GetObject(OpenMode.ForRead)).Position)));
        }
    }
}
