// Stand-in for the Civil 3D .NET API (Civil 3D is the host program and is not rebuilt): the Civil
// objects of the active drawing. What they explode into or extract is what the drawing holds for
// them; computing it is Civil 3D's work.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil
{
    public enum SurfaceExtractionSettingsType { Plan }
}

namespace Autodesk.Civil.ApplicationServices
{
    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument =>
            new CivilDocument(AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
    }

    public class CivilDocument
    {
        private readonly Database database;

        internal CivilDocument(Database database)
        {
            this.database = database;
        }

        public ObjectIdCollection CogoPoints => Ids<CogoPoint>();
        public ObjectIdCollection CorridorCollection => Ids<Corridor>();

        public ObjectIdCollection GetSurfaceIds() => Ids<TinSurface>();

        private ObjectIdCollection Ids<T>() => new ObjectIdCollection(database.Objects.OfType<T>().Cast<DBObject>().Select(o => o.ObjectId).ToArray());
    }
}

namespace Autodesk.Civil.DatabaseServices
{
    public class CogoPoint : Entity
    {
        public double Easting { get; set; }
        public double Northing { get; set; }
        public double Elevation { get; set; }
    }

    public class TinSurface : Entity
    {
        // Stand-in: the surface's border and contours as the drawing holds them.
        public List<Entity> Border { get; } = new List<Entity>();
        public List<Entity> MajorContours { get; } = new List<Entity>();
        public List<Entity> MinorContours { get; } = new List<Entity>();

        /// <summary>
        /// The extraction type is ignored in this stub, which copies the stored entities unchanged;
        /// Civil 3D uses it to choose how the entities are extracted.
        /// </summary>
        public ObjectIdCollection ExtractBorder(SurfaceExtractionSettingsType settingsType) => Extract(Border);

        public ObjectIdCollection ExtractMajorContours(SurfaceExtractionSettingsType settingsType) => Extract(MajorContours);

        public ObjectIdCollection ExtractMinorContours(SurfaceExtractionSettingsType settingsType) => Extract(MinorContours);

        // Extracted entities are added to model space.
        private ObjectIdCollection Extract(List<Entity> entities)
        {
            BlockTableRecord modelSpace = Database.ModelSpace;
            return new ObjectIdCollection(entities.Select(e => modelSpace.AppendEntity(e.Copy())).ToArray());
        }
    }

    public class Corridor : Entity
    {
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

    public class FeatureLineCollection : List<CorridorFeatureLine>
    {
    }

    public class CorridorFeatureLine
    {
        public string CodeName { get; set; }
        public List<FeatureLinePoint> FeatureLinePoints { get; } = new List<FeatureLinePoint>();
    }

    public class FeatureLinePoint
    {
        public Point3d XYZ { get; set; }
    }

    public class Grading : Entity
    {
        internal override string DxfName => "AECC_GRADING";
    }

    public class SampleLineLabelGroup : Entity
    {
        internal override string DxfName => "AECC_SAMPLELINE_LABELING";
    }

    public class SectionView : Entity
    {
        internal override string DxfName => "AECC_SECTION_VIEW";
    }
}
