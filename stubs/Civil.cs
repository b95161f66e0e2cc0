// Stand-in for the Civil 3D .NET API: corridors, sites, feature lines and their styles in a plain in-memory drawing.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Civil
{
    public enum FeatureLinePointType
    {
        AllPoints
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument => CivilDocument.GetCivilDocument(Acad.DocumentManager.MdiActiveDocument.Database);
    }

    public class CivilDocument
    {
        private readonly ObjectIdCollection siteIds = new ObjectIdCollection();

        public static CivilDocument GetCivilDocument(Database database) => database.CivilDocument;

        public ObjectIdCollection CorridorCollection { get; } = new ObjectIdCollection();

        public ObjectIdCollection GetSiteIds() => siteIds;
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public class Corridor : Entity
    {
        public Corridor(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<Baseline> Baselines { get; } = new List<Baseline>();
    }

    public class Baseline
    {
        public BaselineFeatureLines MainBaselineFeatureLines { get; } = new BaselineFeatureLines();
    }

    public class BaselineFeatureLines
    {
        public List<FeatureLineCollection> FeatureLineCollectionMap { get; } = new List<FeatureLineCollection>();
    }

    public class FeatureLineCodeInfo
    {
        public string CodeName { get; set; }
    }

    public class FeatureLineCollection : List<CorridorFeatureLine>
    {
        public FeatureLineCollection(string codeName)
        {
            FeatureLineCodeInfo = new FeatureLineCodeInfo { CodeName = codeName };
        }

        public FeatureLineCodeInfo FeatureLineCodeInfo { get; }
    }

    public class CorridorFeatureLine
    {
        private readonly Point3d[] points;

        public CorridorFeatureLine(ObjectId styleId, params Point3d[] points)
        {
            StyleId = styleId;
            this.points = points;
        }

        public ObjectId StyleId { get; }

        // Adds a 3D polyline through the feature line's points to the active drawing's model space.
        public ObjectIdCollection ExportAsPolyline3dCollection()
        {
            Polyline3d pl3d = new Polyline3d();
            pl3d.SetDatabaseDefaults();
            foreach (Point3d point in points)
            {
                pl3d.AppendVertex(new PolylineVertex3d(point));
            }
            return new ObjectIdCollection { Acad.DocumentManager.MdiActiveDocument.Database.ModelSpace.AppendEntity(pl3d) };
        }
    }

    public class Site : DBObject
    {
        private readonly ObjectIdCollection featureLineIds = new ObjectIdCollection();

        public Site(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ObjectIdCollection GetFeatureLineIds() => featureLineIds;
    }

    public class FeatureLine : Entity
    {
        private readonly Point3dCollection points = new Point3dCollection();

        public FeatureLine(string name, ObjectId styleId, params Point3d[] points)
        {
            Name = name;
            StyleId = styleId;
            this.points.AddRange(points);
        }

        public string Name { get; }
        public ObjectId StyleId { get; }

        /// <summary>
        /// The point type is ignored and every stored point is returned; in Civil 3D the type
        /// chooses which points come back.
        /// </summary>
        public Point3dCollection GetPoints(FeatureLinePointType type) => points;
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    public class DisplayStyle
    {
        public string Layer { get; set; }
    }

    public class FeatureLineStyle : DBObject
    {
        private readonly DisplayStyle plan = new DisplayStyle();

        public FeatureLineStyle(string planLayer)
        {
            plan.Layer = planLayer;
        }

        public DisplayStyle GetFeatureLineDisplayStylePlan() => plan;
    }
}
