/*
 * Builds one drawing holding a COGO point, a TIN surface, a corridor, a grading and a sample line
 * label group, then runs csct_convert_to2D once. Only what the command added is checked: model
 * space is snapshotted before the call and diffed after it. Each output is found by its type and
 * target layer name, and is then checked for flattened coordinates, a ByLayer colour, and a new
 * layer that copies the source layer's RGB. A second test runs the command on an empty drawing.
 * Both take a fresh active document from Plugin.Start and then set the licence flag, because Start
 * leaves that flag null.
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
    public class ConvertTo2DTests
    {
        [Fact]
        public void FlattensPointsSurfacesCorridorsGradingsAndLabels()
        {
            Document doc = Plugin.Start();
            // Plugin.Start leaves this flag null, so it has to be set to true after Start for the
            // command to run in these tests.
            Commands.isLicenceValid = true;

            ObjectId pointLayer = Plugin.Layer(doc, "V-PTS", 0, 128, 255);
            // The elevation 312.75 must come back as a text next to a point that sits at Z 0, not
            // as the point's Z.
            Plugin.Add(doc, new CogoPoint { Easting = 100.5, Northing = 200.25, Elevation = 312.75, LayerId = pointLayer });

            ObjectId surfaceLayer = Plugin.Layer(doc, "C-TOPO", 90, 60, 30);
            var surface = new TinSurface { LayerId = surfaceLayer };
            // The closed 3D border must come back as a closed 2D Polyline with the same XY
            // vertices, and no Polyline3d may remain.
            surface.Border.Add(Polyline3d(true, P(0, 0, 10), P(50, 0, 11), P(50, 50, 12)));
            surface.Border[0].LayerId = surfaceLayer;
            // The contours at elevations 15 and 14 must both drop to elevation 0, each on its own
            // major or minor layer.
            surface.MajorContours.Add(new Polyline { Elevation = 15, LayerId = surfaceLayer });
            surface.MinorContours.Add(new Polyline { Elevation = 14, LayerId = surfaceLayer });
            Plugin.Add(doc, surface);

            ObjectId corridorLayer = Plugin.Layer(doc, "C-ROAD", 200, 0, 0);
            var corridor = new Corridor { LayerId = corridorLayer };
            var baseline = new Baseline();
            // Each code name is expected to produce one polyline on a layer named 2D_CORRIDOR_
            // followed by the code name, with the points in feature line order.
            baseline.MainBaselineFeatureLines.FeatureLineCollectionMap.Add(new FeatureLineCollection
            {
                FeatureLine("ETW", P(-10, 0, 5), P(0, 0, 5), P(10, 0, 5), P(20, 0, 5), P(30, 0, 5), P(40, 0, 5)),
                FeatureLine("Daylight", P(0, 5, 3), P(10, 5, 3)),
            });
            corridor.Baselines.Add(baseline);
            var corridorBlock = new BlockReference();
            // Six of these lines retrace feature line segments and must add no output of their
            // own, since the total output count is fixed at 14.
            corridorBlock.Parts.AddRange(new Entity[]
            {
                // Chained at either end of the first, whichever way each is drawn.
                new Line(P(10, 0, 5), P(20, 0, 5)),
                new Line(P(10, 0, 5), P(0, 0, 5)),
                new Line(P(-10, 0, 5), P(0, 0, 5)),
                new Line(P(20, 0, 5), P(30, 0, 5)),
                new Line(P(40, 0, 5), P(30, 0, 5)),
                new Line(P(0, 5, 3), P(10, 5, 3)),
                // Its ends lie on two different feature lines: a slope mark.
                new Line(P(0, 0, 5), P(0, 5, 3)),
            });
            corridor.Parts.Add(corridorBlock);
            Plugin.Add(doc, corridor);

            ObjectId gradingLayer = Plugin.Layer(doc, "C-GRAD", 0, 200, 0);
            var grading = new Grading { LayerId = gradingLayer };
            // This polyline has elevation 7 and a single vertex at (31,31); the output keeps the
            // vertex and moves to elevation 0.
            var gradingPolyline = new Polyline { Elevation = 7 };
            gradingPolyline.AddVertexAt(0, new Point2d(31, 31), 0, 0, 0);
            grading.Parts.AddRange(new Entity[]
            {
                new Line(P(30, 30, 1), P(35, 35, 4)),
                gradingPolyline,
                Polyline3d(true, P(30, 30, 1), P(40, 30, 2), P(40, 40, 3)),
            });
            Plugin.Add(doc, grading);

            ObjectId labelLayer = Plugin.Layer(doc, "C-LBL", 1, 2, 3);
            var labelBlock = new BlockReference();
            // The line's own RGB must not decide the result: the new 2D_CORRIDOR_LABELS layer must
            // take the source layer's 1,2,3.
            labelBlock.Parts.Add(new Line(P(60, 0, 0), P(60, 10, 0)) { LayerId = labelLayer, Color = Color.FromRgb(10, 20, 30) });
            // The MText paragraph break \P splits the contents, and two DBText entities are
            // expected in this order, "0+100.00" then "SL-1".
            labelBlock.Parts.Add(new MText { Contents = "0+100.00\\PSL-1", Location = P(60, 11, 0), LayerId = labelLayer });
            var labels = new SampleLineLabelGroup();
            labels.Parts.Add(labelBlock);
            Plugin.Add(doc, labels);

            List<Entity> before = Plugin.ModelSpace(doc);
            new Commands().csct_convert_to2D();
            // Dropping everything that was in the snapshot leaves created holding only the
            // command's output.
            List<Entity> created = Plugin.ModelSpace(doc).Except(before).ToList();

            DBPoint point = created.OfType<DBPoint>().Single();
            // The layer tells the elevation text apart from the two label texts, which are also
            // DBText.
            DBText elevation = created.OfType<DBText>().Single(t => Layer(t) == "2D_POINTS");
            Assert.Equal(P(100.5, 200.25, 0), point.Position);
            Assert.Equal("2D_POINTS", Layer(point));
            // The expected string is built with the same culture-dependent ToString, so this check
            // doesn't depend on the decimal separator.
            Assert.Equal(312.75.ToString(), elevation.TextString);
            Assert.Equal(point.Position, elevation.AlignmentPoint);
            Assert.Equal(1.5, elevation.Height);
            Assert.Equal(TextHorizontalMode.TextCenter, elevation.HorizontalMode);
            // Colour index 256 is ByLayer, so both entities get their colour from 2D_POINTS.
            Assert.All(new Entity[] { point, elevation }, e => Assert.Equal(256, e.ColorIndex));
            AssertLayerColor(point, 0, 128, 255);

            // This is checked over the whole model space, not only created, so no 3D polyline of
            // any kind may be added.
            Assert.Empty(Plugin.ModelSpace(doc).OfType<Polyline3d>());
            Polyline border = Single<Polyline>(created, "2D_SURFACE_BORDER");
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(50, 0), new Point2d(50, 50) }, Vertices(border));
            Assert.True(border.Closed);
            AssertLayerColor(border, 90, 60, 30);
            Assert.Equal(0, Single<Polyline>(created, "2D_SURFACE_MAJOR_CONTOURS").Elevation);
            Assert.Equal(0, Single<Polyline>(created, "2D_SURFACE_MINOR_CONTOURS").Elevation);

            Polyline edge = Single<Polyline>(created, "2D_CORRIDOR_ETW");
            // The six ETW points from x = -10 to 40 in steps of 10 must form a single polyline.
            Assert.Equal(new[] { -10, 0, 10, 20, 30, 40 }.Select(x => new Point2d(x, 0)), Vertices(edge));
            Assert.Equal(new[] { new Point2d(0, 5), new Point2d(10, 5) }, Vertices(Single<Polyline>(created, "2D_CORRIDOR_Daylight")));
            Line slopeMark = Single<Line>(created, "2D_CORRIDOR_SVAHOVE_ZNACKY");
            // The slope mark's ends at Z 5 and Z 3 both flatten to 0, and its start-to-end
            // direction is kept.
            Assert.Equal(P(0, 0, 0), slopeMark.StartPoint);
            Assert.Equal(P(0, 5, 0), slopeMark.EndPoint);
            AssertLayerColor(edge, 200, 0, 0);

            // The grading gives three outputs: one Line and two Polylines.
            List<Entity> graded = created.Where(e => Layer(e) == "2D_GRADING").ToList();
            Line gradedLine = graded.OfType<Line>().Single();
            Assert.Equal(P(30, 30, 0), gradedLine.StartPoint);
            Assert.Equal(P(35, 35, 0), gradedLine.EndPoint);
            Polyline[] gradedPolylines = graded.OfType<Polyline>().ToArray();
            Assert.All(gradedPolylines, p => Assert.Equal(0, p.Elevation));
            // Index 0 is taken to be the flattened 2D polyline and index 1 the 3D one, so this
            // relies on the outputs coming out in the same order as the grading's parts.
            Assert.Equal(new[] { new Point2d(31, 31) }, Vertices(gradedPolylines[0]));
            Assert.Equal(new[] { new Point2d(30, 30), new Point2d(40, 30), new Point2d(40, 40), new Point2d(30, 30) }, Vertices(gradedPolylines[1]));
            Assert.All(graded, e => Assert.Equal(256, e.ColorIndex));
            AssertLayerColor(gradedLine, 0, 200, 0);

            Line labelLine = Single<Line>(created, "2D_CORRIDOR_LABELS");
            Assert.Equal(P(60, 10, 0), labelLine.EndPoint);
            Assert.Equal(new[] { "0+100.00", "SL-1" }, created.OfType<DBText>().Where(t => Layer(t) == "2D_CORRIDOR_LABELS").Select(t => t.TextString));
            AssertLayerColor(labelLine, 1, 2, 3);

            // The layer order is pinned exactly: first 0, then the five source layers in the order
            // they were created, then the 2D layers in the order the command creates them.
            Assert.Equal(new[]
            {
                "0", "V-PTS", "C-TOPO", "C-ROAD", "C-GRAD", "C-LBL", "2D_POINTS", "2D_SURFACE_BORDER",
                "2D_SURFACE_MAJOR_CONTOURS", "2D_SURFACE_MINOR_CONTOURS", "2D_CORRIDOR_SVAHOVE_ZNACKY", "2D_CORRIDOR_ETW",
                "2D_CORRIDOR_Daylight", "2D_GRADING", "2D_CORRIDOR_LABELS",
            }, Plugin.LayerNames(doc));
            Assert.Equal(14, created.Count);
        }

        [Fact]
        public void EmptyDrawingRunsThroughAndAddsNothing()
        {
            Document doc = Plugin.Start();
            Commands.isLicenceValid = true;

            new Commands().csct_convert_to2D();

            Assert.Empty(Plugin.ModelSpace(doc));
            // No 2D layer may appear when nothing is converted, so layers must be created only
            // when there is output to put on them.
            Assert.Equal(new[] { "0" }, Plugin.LayerNames(doc));
        }

        private static Point3d P(double x, double y, double z) => new Point3d(x, y, z);

        /// <summary>
        /// Closed is set before the vertices are appended, and the vertices keep the order of the
        /// arguments.
        /// </summary>
        private static Polyline3d Polyline3d(bool closed, params Point3d[] vertices)
        {
            var polyline = new Polyline3d { Closed = closed };
            foreach (Point3d vertex in vertices)
                polyline.AppendVertex(new PolylineVertex3d(vertex));
            return polyline;
        }

        private static CorridorFeatureLine FeatureLine(string codeName, params Point3d[] points)
        {
            var featureLine = new CorridorFeatureLine { CodeName = codeName };
            featureLine.FeatureLinePoints.AddRange(points.Select(p => new FeatureLinePoint { XYZ = p }));
            return featureLine;
        }

        private static string Layer(Entity entity) => Plugin.LayerOf(entity).Name;

        private static T Single<T>(IEnumerable<Entity> entities, string layer) where T : Entity =>
            entities.OfType<T>().Single(e => Layer(e) == layer);

        /// <summary>
        /// Reads the vertices in index order so they can be compared as a sequence.
        /// </summary>
        private static IEnumerable<Point2d> Vertices(Polyline polyline) =>
            Enumerable.Range(0, polyline.NumberOfVertices).Select(polyline.GetPoint2dAt);

        /// <summary>
        /// Compares the RGB of the layer the entity sits on, which checks that the new 2D layer
        /// copied the source layer's colour.
        /// </summary>
        private static void AssertLayerColor(Entity entity, byte red, byte green, byte blue) =>
            Assert.Equal(System.Drawing.Color.FromArgb(red, green, blue), Plugin.LayerOf(entity).Color.ColorValue);
    }
}
