// Stand-in for the AutoCAD .NET API (AutoCAD is the host program and is not rebuilt): the drawing
// database, its object ids, symbol tables, transactions and colours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Colors
{
    public sealed class Color
    {
        private Color(short colorIndex, System.Drawing.Color colorValue)
        {
            ColorIndex = colorIndex;
            ColorValue = colorValue;
        }

        // 256 is ByLayer; -1 marks a true colour.
        public short ColorIndex { get; }
        public System.Drawing.Color ColorValue { get; }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(-1, System.Drawing.Color.FromArgb(red, green, blue));

        internal static Color FromColorIndex(short colorIndex) => new Color(colorIndex, System.Drawing.Color.Empty);
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite }

    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly int handle;

        internal ObjectId(Database database, int handle)
        {
            Database = database;
            this.handle = handle;
        }

        public static ObjectId Null => default(ObjectId);
        public Database Database { get; }
        public bool IsNull => Database == null;

        public DBObject GetObject(OpenMode mode)
        {
            if (IsNull)
                throw new InvalidOperationException("eNullObjectId");
            return Database.Find(handle);
        }

        public bool Equals(ObjectId other) => Database == other.Database && handle == other.handle;
        public override bool Equals(object obj) => obj is ObjectId && Equals((ObjectId)obj);
        public override int GetHashCode() => handle;
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection()
        {
        }

        public ObjectIdCollection(ObjectId[] values) : base(values)
        {
        }
    }

    public class DBObjectCollection : List<DBObject>
    {
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }
        public Database Database => ObjectId.Database;
        public bool IsErased { get; internal set; }

        // The name that selection filters match with DXF group code 0.
        internal virtual string DxfName => GetType().Name.ToUpperInvariant();

        // Objects that are added to the database with this one.
        internal virtual IEnumerable<DBObject> SubObjects => Enumerable.Empty<DBObject>();

        public void Erase() => IsErased = true;

        // Stand-in: an object holds nothing outside managed memory to release.
        public void Dispose()
        {
        }
    }

    public class Database
    {
        private readonly List<DBObject> objects = new List<DBObject>();

        public Database()
        {
            var layers = new LayerTable();
            LayerTableId = Add(layers);
            layers.Add(new LayerTableRecord { Name = "0", Color = Color.FromRgb(255, 255, 255) });
            var blocks = new BlockTable();
            BlockTableId = Add(blocks);
            blocks.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        }

        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();

        internal IEnumerable<DBObject> Objects => objects.Where(o => !o.IsErased).ToArray();

        internal BlockTableRecord ModelSpace =>
            (BlockTableRecord)((BlockTable)BlockTableId.GetObject(OpenMode.ForRead))[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);

        internal DBObject Find(int handle) => objects[handle];

        internal ObjectId Add(DBObject obj)
        {
            obj.ObjectId = new ObjectId(this, objects.Count);
            objects.Add(obj);
            foreach (DBObject sub in obj.SubObjects)
                Add(sub);
            return obj.ObjectId;
        }
    }

    public class TransactionManager
    {
        public Transaction TopTransaction { get; internal set; }

        /// <summary>
        /// Each new transaction here replaces the top one. AutoCAD nests transactions, and its top
        /// transaction returns to the outer one when an inner one ends.
        /// </summary>
        public Transaction StartTransaction() => TopTransaction = new Transaction(this);
    }

    public class Transaction : IDisposable
    {
        private readonly TransactionManager manager;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode);

        /// <summary>
        /// Whether the object is erased is not checked in this stub, so an erased object is still
        /// returned. AutoCAD refuses it unless openErased is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode);

        /// <summary>
        /// This does nothing here. Objects are already kept by the database as soon as they are
        /// added.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
        }

        /// <summary>
        /// Changes apply at once in this stub, so commit does nothing, and disposing without a
        /// commit undoes nothing. AutoCAD drops changes that a transaction did not commit.
        /// </summary>
        public void Commit()
        {
        }

        public void Dispose()
        {
            if (manager.TopTransaction == this)
                manager.TopTransaction = null;
        }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract class SymbolTable : DBObject, IEnumerable
    {
        private readonly Dictionary<string, ObjectId> records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);

        public ObjectId this[string key] => records[key];

        public bool Has(string key) => records.ContainsKey(key);

        public ObjectId Add(SymbolTableRecord value)
        {
            ObjectId id = Database.Add(value);
            records.Add(value.Name, id);
            return id;
        }

        public IEnumerator GetEnumerator() => records.Values.GetEnumerator();
    }

    public class LayerTable : SymbolTable
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public Color Color { get; set; }
    }

    public class BlockTable : SymbolTable
    {
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        private readonly List<ObjectId> entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity)
        {
            // A new entity without a layer goes on layer 0.
            if (entity.LayerId.IsNull)
                entity.LayerId = ((LayerTable)Database.LayerTableId.GetObject(OpenMode.ForRead))["0"];
            ObjectId id = Database.Add(entity);
            entities.Add(id);
            return id;
        }

        // Erased entities are skipped, as AutoCAD does.
        public IEnumerator GetEnumerator() => entities.Where(id => !id.GetObject(OpenMode.ForRead).IsErased).GetEnumerator();
    }
}
