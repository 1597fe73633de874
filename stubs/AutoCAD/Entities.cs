// Stand-in for the AutoCAD .NET API (AutoCAD is the host program and is not rebuilt): the drawing
// entities that the plug-in reads and creates.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Entity : DBObject
    {
        public ObjectId LayerId { get; set; }
        public Color Color { get; set; } = Color.FromColorIndex(256);

        public short ColorIndex
        {
            get => Color.ColorIndex;
            set => Color = Color.FromColorIndex(value);
        }

        // Stand-in: what the drawing holds for this entity, which Explode hands out as copies.
        public List<Entity> Parts { get; private set; } = new List<Entity>();

        public virtual void Explode(DBObjectCollection entitySet)
        {
            foreach (Entity part in Parts)
                entitySet.Add(part.Copy());
        }

        // A copy that is not in any database yet.
        internal virtual Entity Copy()
        {
            var copy = (Entity)MemberwiseClone();
            copy.ObjectId = ObjectId.Null;
            copy.IsErased = false;
            copy.Parts = Parts.Select(p => p.Copy()).ToList();
            return copy;
        }
    }

    public class DBPoint : Entity
    {
        public Point3d Position { get; set; }
    }

    public enum TextHorizontalMode { TextLeft, TextCenter }

    public enum AnnotativeStates { NotApplicable, True, False }

    public class DBText : Entity
    {
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public AnnotativeStates Annotative { get; set; }
        public string TextString { get; set; }
        public double Height { get; set; }
    }

    public class MText : Entity
    {
        public Point3d Location { get; set; }
        public string Contents { get; set; }

        // One text for each line; a line break is written \P in the contents.
        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (string line in Contents.Split(new[] { "\\P" }, System.StringSplitOptions.None))
                entitySet.Add(new DBText { Position = Location, TextString = line, LayerId = LayerId, Color = Color });
        }
    }

    public class Line : Entity
    {
        public Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            StartPoint = pointer1;
            EndPoint = pointer2;
        }

        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }
    }

    public class Polyline : Entity
    {
        private List<Point2d> vertices = new List<Point2d>();

        public double Elevation { get; set; }
        public int NumberOfVertices => vertices.Count;
        public bool Closed { get; set; }

        /// <summary>
        /// Bulge and widths are dropped in this stub, so every segment is straight. AutoCAD stores
        /// them with the vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) => vertices.Insert(index, pt);

        public Point2d GetPoint2dAt(int index) => vertices[index];

        internal override Entity Copy()
        {
            var copy = (Polyline)base.Copy();
            copy.vertices = new List<Point2d>(vertices);
            return copy;
        }
    }

    public class PolylineVertex3d : DBObject
    {
        public PolylineVertex3d(Point3d position)
        {
            Position = position;
        }

        public Point3d Position { get; set; }
    }

    public class Polyline3d : Entity, IEnumerable
    {
        private List<PolylineVertex3d> vertices = new List<PolylineVertex3d>();

        public bool Closed { get; set; }

        internal override IEnumerable<DBObject> SubObjects => vertices;

        public ObjectId AppendVertex(PolylineVertex3d vertexToAppend)
        {
            vertices.Add(vertexToAppend);
            return ObjectId.IsNull ? ObjectId.Null : Database.Add(vertexToAppend);
        }

        // In a database the vertices are enumerated by id, outside of one as objects.
        public IEnumerator GetEnumerator() =>
            ObjectId.IsNull ? vertices.GetEnumerator() : (IEnumerator)vertices.Select(v => v.ObjectId).GetEnumerator();

        internal override Entity Copy()
        {
            var copy = (Polyline3d)base.Copy();
            copy.vertices = vertices.Select(v => new PolylineVertex3d(v.Position)).ToList();
            return copy;
        }
    }

    public class BlockReference : Entity
    {
    }
}
