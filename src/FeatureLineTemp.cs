using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace CivilTools2013
{
    /// <summary>
    /// The points of one corridor feature line.
    /// </summary>
    class FeatureLineTemp
    {
        public List<Point3d> points;
    }
}
