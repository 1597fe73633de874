using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace CivilTools2013
{
    class AutoCadUtils
    {
        /// <summary>
        /// Returns the id of the layer of that name, creating it with the given RGB colour in the
        /// top transaction when the drawing has none.
        /// </summary>
        public static ObjectId getLayer(string layerName, byte red, byte green, byte blue, TransactionManager tm, Database db)
        {
            Transaction tr = tm.TopTransaction;
            LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            if (lt.Has(layerName))
            {
                return lt[layerName];
            }

            LayerTableRecord ltr = new LayerTableRecord();
            ltr.Name = layerName;
            ltr.Color = Color.FromRgb(red, green, blue);
            ObjectId layerId = lt.Add(ltr);
            tr.AddNewlyCreatedDBObject(ltr, true);
            return layerId;
        }
    }
}
