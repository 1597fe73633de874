using Autodesk.AutoCAD.DatabaseServices;

namespace CivilTools2013
{
    /// <summary>
    /// An exploded corridor line that lies on a feature line, and whether a polyline already holds it.
    /// </summary>
    class ExplodeLines
    {
        public Line l;
        public bool isUsed;
    }
}
