/*
 * Checks csct_explode_sectionview. The view picked through the queued selection must be erased and
 * replaced in model space by its leaf entities, with nested block references flattened as well. An
 * unselected view must stay untouched. A second test queues no selection and expects the drawing
 * to be left as it was.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Xunit;

namespace CivilTools2013.Tests
{
    public class ExplodeSectionViewTests
    {
        [Fact]
        public void SelectedViewIsReplacedByItsSimpleEntities()
        {
            Document doc = Plugin.Start();
            Commands.isLicenceValid = true;
            ObjectId gridLayer = Plugin.Layer(doc, "C-SECT-GRID", 1, 2, 3);
            var selected = new SectionView();
            var nested = new BlockReference();
            // The text sits two block levels deep, so the explode has to recurse through nested
            // blocks.
            nested.Parts.Add(new DBText { TextString = "0+020.00", LayerId = gridLayer });
            var block = new BlockReference();
            block.Parts.Add(nested);
            block.Parts.Add(new Polyline { LayerId = gridLayer });
            // The line's explicit RGB must survive the explode unchanged.
            selected.Parts.Add(new Line(new Point3d(0, 0, 0), new Point3d(100, 0, 0)) { LayerId = gridLayer, Color = Color.FromRgb(9, 8, 7) });
            selected.Parts.Add(block);
            var other = new SectionView();
            other.Parts.Add(new Line());
            Plugin.Add(doc, selected);
            Plugin.Add(doc, other);
            // This hands the selection prompt the selected view only, so the other view must be
            // left alone.
            doc.Editor.QueueSelection(selected.ObjectId);

            new Commands().csct_explode_sectionview();

            List<Entity> modelSpace = Plugin.ModelSpace(doc);
            Assert.True(selected.IsErased);
            Assert.False(other.IsErased);
            // The four are the other view, the line, the text and the polyline; the selected view
            // and both block references must be gone.
            Assert.Equal(4, modelSpace.Count);
            Line grid = modelSpace.OfType<Line>().Single();
            Assert.Equal(new Point3d(100, 0, 0), grid.EndPoint);
            Assert.Equal(System.Drawing.Color.FromArgb(9, 8, 7), grid.Color.ColorValue);
            Assert.Equal("0+020.00", modelSpace.OfType<DBText>().Single().TextString);
            // Every exploded part keeps the layer it had inside the view.
            Assert.All(modelSpace.Where(e => e != other), e => Assert.Equal(gridLayer, e.LayerId));
            Assert.Single(modelSpace.OfType<Polyline>());
        }

        [Fact]
        public void CancelledSelectionChangesNothing()
        {
            Document doc = Plugin.Start();
            Commands.isLicenceValid = true;
            var view = Plugin.Add(doc, new SectionView());
            view.Parts.Add(new Line());

            // No selection is queued here, so the prompt yields nothing and the command must leave
            // the drawing as it was.
            new Commands().csct_explode_sectionview();

            Assert.False(view.IsErased);
            Assert.Equal(new Entity[] { view }, Plugin.ModelSpace(doc));
        }
    }
}
