/*
 * Lets the user pick Civil 3D section views in the active drawing and replaces each one in model
 * space with the plain entities it is drawn with. EXPLODE_SECTIONVIEW locks the document, opens
 * one transaction and asks for a selection filtered by DXF type name. It then explodes each view
 * and hands the pieces to AppendSimpleEntities, which recurses into block references and appends
 * everything else to model space. A view is erased only after its pieces are appended. Nothing is
 * kept unless the transaction reaches its commit at the end.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;

namespace CivilTools2013
{
    class Command_EXPLODE_SECTIONVIEW
    {
        // The section views the user selects are replaced by the simple entities they are drawn with.
        public void EXPLODE_SECTIONVIEW()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (DocumentLock docLock = doc.LockDocument())
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Group code 0 matches the entity's DXF type name, so only section views can be
                // picked.
                TypedValue[] typedVal = new TypedValue[1] { new TypedValue(0, "AECC_SECTION_VIEW") };
                PromptSelectionResult selRes = doc.Editor.GetSelection(new SelectionFilter(typedVal));
                // A cancelled or empty selection leaves the drawing as it is.
                if (selRes.Status != PromptStatus.OK)
                    return;

                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                // Model space is opened for write because every exploded piece is appended to it.
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;

                foreach (ObjectId id in selRes.Value.GetObjectIds())
                {
                    SectionView sectionView = tr.GetObject(id, OpenMode.ForWrite) as SectionView;
                    DBObjectCollection parts = new DBObjectCollection();
                    // Explode leaves the view in place and fills parts with new entities that are
                    // not yet in the database.
                    sectionView.Explode(parts);
                    AppendSimpleEntities(parts, btr, tr);
                    sectionView.Erase();
                }

                // A transaction disposed without this commit keeps none of the appended pieces or
                // erasures, as on the early return above.
                tr.Commit();
            }
        }

        // Block references are exploded until only simple entities remain; those keep their own
        // layers and colours.
        private static void AppendSimpleEntities(DBObjectCollection parts, BlockTableRecord btr, Transaction tr)
        {
            foreach (Entity part in parts)
            {
                BlockReference blockRef = part as BlockReference;
                // The reference itself is never appended; only its exploded contents are. A block
                // nested two deep is therefore exploded over two levels of recursion.
                if (blockRef != null)
                {
                    DBObjectCollection blockParts = new DBObjectCollection();
                    blockRef.Explode(blockParts);
                    AppendSimpleEntities(blockParts, btr, tr);
                }
                else
                {
                    btr.AppendEntity(part);
                    // The transaction must be told about each entity after it is appended, so that
                    // the entity is kept when the transaction commits.
                    tr.AddNewlyCreatedDBObject(part, true);
                }
            }
        }
    }
}
