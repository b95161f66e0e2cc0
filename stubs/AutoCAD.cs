// Stand-in for the AutoCAD .NET API that Civil 3D hosts: a plain in-memory drawing with only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Document(string name, Database database)
        {
            Name = name;
            Database = database;
        }

        public string Name { get; }
        public Database Database { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public readonly double X, Y, Z;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString() => "(" + X + "," + Y + "," + Z + ")";
    }

    public class Point3dCollection : List<Point3d>
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public struct ObjectId
    {
        private readonly DBObject dbObject;

        internal ObjectId(DBObject dbObject)
        {
            this.dbObject = dbObject;
        }

        /// <summary>
        /// The mode is ignored and no open transaction is needed; in AutoCAD this GetObject opens
        /// the object through the top transaction in the given mode.
        /// </summary>
        public DBObject GetObject(OpenMode mode) => dbObject;
    }

    public class ObjectIdCollection : List<ObjectId>
    {
    }

    public class DBObject
    {
        public ObjectId ObjectId => new ObjectId(this);
    }

    public class Entity : DBObject
    {
        public string Layer { get; set; }

        public void SetDatabaseDefaults()
        {
            Layer = "0";
        }
    }

    public class Polyline3d : Entity, IEnumerable
    {
        private readonly ObjectIdCollection vertexIds = new ObjectIdCollection();

        public void AppendVertex(PolylineVertex3d vertex) => vertexIds.Add(vertex.ObjectId);

        public IEnumerator GetEnumerator() => vertexIds.GetEnumerator();
    }

    public class PolylineVertex3d : Entity
    {
        public PolylineVertex3d(Point3d position)
        {
            Position = position;
        }

        public Point3d Position { get; }
    }

    public class BlockTableRecord : DBObject, IEnumerable
    {
        private readonly ObjectIdCollection entityIds = new ObjectIdCollection();

        public ObjectId AppendEntity(Entity entity)
        {
            entityIds.Add(entity.ObjectId);
            return entity.ObjectId;
        }

        public IEnumerator GetEnumerator() => entityIds.GetEnumerator();
    }

    public class LayerTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTable : DBObject, IEnumerable
    {
        private readonly ObjectIdCollection layerIds = new ObjectIdCollection();

        public void Add(LayerTableRecord layer) => layerIds.Add(layer.ObjectId);

        public IEnumerator GetEnumerator() => layerIds.GetEnumerator();
    }

    public class Database
    {
        internal readonly BlockTableRecord ModelSpace = new BlockTableRecord();
        internal readonly CivilDocument CivilDocument = new CivilDocument();
        private readonly LayerTable layers = new LayerTable();

        public Database()
        {
            layers.Add(new LayerTableRecord { Name = "0" });
        }

        public ObjectId LayerTableId => layers.ObjectId;
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database database) => database.ModelSpace.ObjectId;
    }

    public class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);

        public void AddNewlyCreatedDBObject(DBObject dbObject, bool add)
        {
        }

        /// <summary>
        /// Commit and Dispose do nothing, so changes stay whether or not Commit runs; in AutoCAD,
        /// disposing a transaction that was not committed aborts its changes.
        /// </summary>
        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }
}
