/*
 * Turns Civil 3D objects of the active drawing into plain AutoCAD entities, mostly lying at Z 0,
 * inside one document lock and one transaction. It goes through COGO points, TIN surfaces,
 * corridors, grading objects and sample-line label groups in that order. For each, it either
 * creates new model-space entities or edits entities that surface extraction or explosion
 * produced; the Civil objects themselves are not erased. Each output gets the layer id that
 * AutoCadUtils.getLayer returns for a name built from Commands.resMan.GetString with
 * Commands.currentCulture, together with the RGB of a source layer's color. Corridor lines whose
 * two ends both lie on one feature line are chained into polylines on layers named with that
 * feature line's code, while other corridor lines are copied singly. Nothing is kept unless the
 * final Commit is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;



using Autodesk.Civil;



namespace CivilTools2013
{
    /// <summary>
    /// Instances hold no state; everything the method touches is reached through the active
    /// document, CivilApplication.ActiveDocument and the static Commands and AutoCadUtils members.
    /// </summary>
    class Command_CONVERT_TO2D
    {
        
        /// <summary>
        /// Runs five passes in a fixed order inside one transaction: COGO points, surfaces,
        /// corridors, gradings, then sample-line labels. Each pass appends into the model space
        /// record btr, which is opened once before the first pass.
        /// </summary>
        public void CONVERT_TO2D()
        {
            // The Civil document supplies the COGO point, surface and corridor collections;
            // gradings and labels are instead found by a type-filtered selection further down.
            Autodesk.Civil.ApplicationServices.
             CivilDocument cdoc = Autodesk.Civil.ApplicationServices.
                                    CivilApplication.
                                    ActiveDocument;

            // The lock is taken before the transaction and released after it, so the document
            // stays locked while entities are opened for write. Leaving the using block without
            // reaching Commit disposes the transaction unfinished, which aborts it and discards
            // the changes from all passes.
            using (DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // Model space is opened for write once and is the owner of every entity appended
                // below; the ObjectId.GetObject calls further down open objects through the top
                // transaction, which is tr, so they share its commit or abort.
                BlockTable bt = tr.GetObject(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.BlockTableId, OpenMode.ForRead, false) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false) as BlockTableRecord;

              
                // Each COGO point yields two new entities: a point marker at Z 0 and a text
                // showing its elevation. The COGO point itself stays in the drawing.
                foreach(ObjectId id in cdoc.CogoPoints)
                {
                    CogoPoint cp = id.GetObject(OpenMode.ForWrite) as CogoPoint;

                    // The source point's layer is read only for its color, whose RGB is passed to
                    // getLayer along with the target layer name.
                    LayerTableRecord ltr = cp.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;
                    DBPoint dbPoint = new DBPoint();
                    // Color index 256 means ByLayer, so the marker is drawn in whatever color the
                    // assigned layer carries.
                    dbPoint.ColorIndex = 256;
                    // Easting and Northing become X and Y and the elevation is dropped; a point at
                    // easting 100, northing 200, elevation 35.7 lands at (100, 200, 0).
                    dbPoint.Position = new Point3d(cp.Easting, cp.Northing,0);
                    dbPoint.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_BODY", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                    // AppendEntity gives the new entity an id in model space, and
                    // AddNewlyCreatedDBObject registers it with tr so it is committed or discarded
                    // together with the rest.
                    btr.AppendEntity(dbPoint);
                    tr.AddNewlyCreatedDBObject(dbPoint, true);

                    //objekt pre popis kotou
                    DBText pointElevation = new DBText();
                    pointElevation.ColorIndex = 256;
                    pointElevation.Position = dbPoint.Position;
                    // With a horizontal mode other than left, the text is placed by AlignmentPoint
                    // rather than Position, so both are set to the marker position to center the
                    // label on the point.
                    pointElevation.HorizontalMode = TextHorizontalMode.TextCenter;
                    pointElevation.AlignmentPoint = dbPoint.Position;
                    pointElevation.Annotative = AnnotativeStates.False;
                    // The elevation is formatted with the default double formatting of the current
                    // thread culture and no format string, so the decimal separator and digit
                    // count follow that default.
                    pointElevation.TextString = cp.Elevation.ToString();
                    pointElevation.LayerId = dbPoint.LayerId;
                    // Fixed height in drawing units; with Annotative switched off the size does
                    // not follow the annotation scale.
                    pointElevation.Height = 1.5;
                    btr.AppendEntity(pointElevation);
                    tr.AddNewlyCreatedDBObject(pointElevation, true);
                }

                // Each surface id is read as a TinSurface. The three Extract calls in Plan mode
                // create drawing entities and return their ids; the loops below flatten or replace
                // those extracted entities, not the surface.
                foreach (ObjectId surfaceId in cdoc.GetSurfaceIds())
                {
                    TinSurface surface = surfaceId.GetObject(OpenMode.ForRead) as TinSurface;
                    ObjectIdCollection borderIds = surface.ExtractBorder(SurfaceExtractionSettingsType.Plan);
                    ObjectIdCollection majorIds = surface.ExtractMajorContours(SurfaceExtractionSettingsType.Plan);
                    ObjectIdCollection minorIds = surface.ExtractMinorContours(SurfaceExtractionSettingsType.Plan);

                    foreach (ObjectId surfaceItemId in borderIds)
                    {
                        // An extracted border may come back as a 3D polyline or as a lightweight
                        // polyline; the as cast yields null for anything other than Polyline3d,
                        // which routes it to the else branch, where only a Polyline is handled.
                        Polyline3d border3d = surfaceItemId.GetObject(OpenMode.ForWrite) as Polyline3d;

                        if (border3d != null)
                        {
                            // The layer is read before the 3D border is erased, because its color
                            // is still needed for the target layer.
                            LayerTableRecord ltr = border3d.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;
                            Polyline pl = new Polyline();
                            // k is the index for the next vertex, so each vertex is appended after
                            // the previous one and the border keeps its order; the Z of every
                            // vertex is discarded.
                            int k = 0;
                            // Iterating this database-resident Polyline3d yields vertex ObjectIds,
                            // each opened through tr to read its position.
                            foreach (ObjectId vertexId in border3d)
                            {
                                PolylineVertex3d vertex = vertexId.GetObject(OpenMode.ForRead) as PolylineVertex3d;

                                pl.AddVertexAt(k, new Point2d(vertex.Position.X, vertex.Position.Y), 0.0, 0, 0);
                                k++;
                            }
                            // Closed and Color are copied from the 3D border, so unlike most other
                            // outputs this polyline keeps an explicit color instead of ByLayer.
                            pl.Closed = border3d.Closed;
                            pl.Color = border3d.Color;
                            pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_POVRCH_HRANICE", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                            btr.AppendEntity(pl);
                            tr.AddNewlyCreatedDBObject(pl, true);
                            // The 3D original is erased only after its 2D replacement is appended;
                            // the erase is undone along with everything else if tr is aborted.
                            border3d.Erase();
                        }
                        else
                        {
                            DBObject polyObject = surfaceItemId.GetObject(OpenMode.ForWrite);
                            // A lightweight Polyline already lies in one plane, so setting
                            // Elevation to 0 flattens it in place without making a copy.
                            if (polyObject is Autodesk.AutoCAD.DatabaseServices.Polyline)
                            {
                               

                                Polyline pl = polyObject as Polyline;
                                // The layer record is read before LayerId is reassigned a few
                                // lines down, so the color passed on comes from the source layer,
                                // not from the target.
                                LayerTableRecord ltr = pl.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;

                                pl.Elevation = 0;

                                pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_POVRCH_HRANICE", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B, 
                                                                    Autodesk.AutoCAD.ApplicationServices
                                                                     .Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices
                                                                     .Core.Application.DocumentManager.MdiActiveDocument.Database);
                            }
                        }

                    }

                    foreach (ObjectId surfaceItemId in majorIds)
                    {
                        // Contours are edited in place: Elevation 0 drops the contour height so
                        // all of them lie at Z 0, and apart from that only the layer changes;
                        // their color property is left as extracted.
                        Polyline pl = surfaceItemId.GetObject(OpenMode.ForWrite) as Polyline;
                        LayerTableRecord ltr = pl.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;
                        pl.Elevation = 0;
                     

                        pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_POVRCH_VRST_HL", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B, 
                                                            Autodesk.AutoCAD.ApplicationServices
                                                             .Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices
                                                             .Core.Application.DocumentManager.MdiActiveDocument.Database);
                    }

                    foreach (ObjectId surfaceItemId in minorIds)
                    {
                        // Same treatment as the major contours, differing only in the resource key
                        // that names the target layer.
                        Polyline pl = surfaceItemId.GetObject(OpenMode.ForWrite) as Polyline;
                        LayerTableRecord ltr = pl.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;
                        pl.Elevation = 0;
                      
                        pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_POVRCH_VRST_VEDL", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B, 
                            Autodesk.AutoCAD.ApplicationServices
                         .Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices
                         .Core.Application.DocumentManager.MdiActiveDocument.Database);
                    }

                }

                //body od trasy


                foreach (ObjectId corrId in cdoc.CorridorCollection)
                {
                    // Exploding a corridor yields objects that are not in the database; dbos holds
                    // them only long enough to explode each one again, and they are not appended.
                    Corridor corr = corrId.GetObject(OpenMode.ForRead) as Corridor;
                    // The corridor's own layer color is used for every line and polyline produced
                    // from it, whatever layer the exploded pieces sit on.
                    LayerTableRecord ltr = corr.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;

                    DBObjectCollection dbos = new DBObjectCollection();
                    corr.Explode(dbos);

                    foreach (DBObject dbo in dbos)
                    {

                        //sem vsetko dam hodim 

                        DBObjectCollection dbos2 = new DBObjectCollection();
                        // Each exploded corridor piece is treated as a block reference and
                        // exploded once more, so dbos2 holds the primitive entities; only the Line
                        // objects among them are used below.
                        BlockReference blockRef = dbo as BlockReference;
                        blockRef.Explode(dbos2);


                        //list priamok ktore su linie nie su hrany
                        List<ExplodeLines> listLines = new List<ExplodeLines>();

                        //list polyline z novych blokov ich Z uz je 0 ale to by sme mali nastavit na nulu
                        List<Polyline> listNewBlockPolyline = new List<Polyline>();


                        //list zo vsetkymi featureLine 
                        List<FeatureLineTemp> listFLT = new List<FeatureLineTemp>();
                        //hladat vsetky featureLine
                        foreach (Baseline bs in corr.Baselines)
                        {
                            // listFLT is filled from the main-baseline feature lines of every
                            // baseline of corr, so its content depends only on the corridor and
                            // not on the current exploded piece.
                            foreach (FeatureLineCollection featureLines in bs.MainBaselineFeatureLines.FeatureLineCollectionMap)
                            {
                                foreach (CorridorFeatureLine fl in featureLines)
                                {
                                    // FeatureLineTemp holds just the XYZ of each point of one
                                    // feature line, in the order FeatureLinePoints returns them,
                                    // for the endpoint tests below.
                                    FeatureLineTemp flTemp = new FeatureLineTemp();
                                    flTemp.points = new List<Point3d>();

                                    foreach (FeatureLinePoint point in fl.FeatureLinePoints)
                                    {
                                        flTemp.points.Add(point.XYZ);
                                    }

                                    listFLT.Add(flTemp);

                                }
                            }
                        }

                        //najdi vsetky priamky ktore nie su hrany a uloz ich do listu
                        foreach (Autodesk.AutoCAD.DatabaseServices.Line line in dbos2.OfType<Autodesk.AutoCAD.DatabaseServices.Line>().ToList())
                        {
                            // A line counts as an edge only when both of its endpoints occur in
                            // the point list of one and the same feature line; endpoints found in
                            // two different feature lines do not qualify. The test uses
                            // List.Contains, so it relies on Point3d equality rather than on
                            // IsEqualTo.
                            bool IsEdge = false;
                            foreach (FeatureLineTemp tempFl in listFLT)
                            {
                                if (tempFl.points.Contains(line.StartPoint) && tempFl.points.Contains(line.EndPoint))
                                    IsEdge = true;
                            }

                            if (IsEdge)
                            {
                                // Edge lines are neither flattened nor appended here; they wait
                                // for the chaining pass, and isUsed starts false so that pass can
                                // take each one once.
                                ExplodeLines temp = new ExplodeLines();
                                temp.l = line;
                                temp.isUsed = false;
                                listLines.Add(temp);
                            }
                            else
                            {
                                // A non-edge line is copied with both Z values set to 0 and
                                // appended right away, one Line per source segment, on a layer
                                // whose name is the corridor resource string with a fixed suffix.
                                Point3d a = new Point3d(line.StartPoint.X, line.StartPoint.Y, 0);
                                Point3d b = new Point3d(line.EndPoint.X, line.EndPoint.Y, 0);
                                Autodesk.AutoCAD.DatabaseServices.Line newLine = new Autodesk.AutoCAD.DatabaseServices.Line(a, b);

                                newLine.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_KORIDOR", Commands.currentCulture) + "SVAHOVE_ZNACKY", ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                   Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

                                btr.AppendEntity(newLine);
                                tr.AddNewlyCreatedDBObject(newLine, true);
                            }


                        }

                        //vytvaram hrany z uz nayedenych linii
                        foreach (ExplodeLines item in listLines)
                        {
                            // ExplodeLines is a reference type, since its fields are assigned
                            // through foreach variables, so isUsed set on item2 in the inner loop
                            // is seen here and lines already absorbed into an earlier chain are
                            // skipped.
                            if (item.isUsed)
                                continue;

                            item.isUsed = true;

                            Polyline pl = new Polyline();

                            // points grows at both ends: lines joined at the start are inserted at
                            // index 0 and lines joined at the end are appended, so the list stays
                            // in path order.
                            List<Point2d> points = new List<Point2d>();
                        

                            //zakladne informacie na pracu
                            points.Add(new Point2d(item.l.StartPoint.X, item.l.StartPoint.Y));
                            points.Add(new Point2d(item.l.EndPoint.X, item.l.EndPoint.Y));

                            // start and end are the chain's current open ends in 3D; IsEqualTo
                            // compares them with the global geometric tolerance.
                            Point3d start = item.l.StartPoint;
                            Point3d end = item.l.EndPoint;

                            //hlada ti linie ktore su prepojene, kym sa nejaka pripaja
                            bool joined;
                            // Repeats full passes over listLines until a pass joins nothing.
                            // Example: starting from (0,0)-(1,0), line (1,0)-(2,0) matches end and
                            // appends (2,0); line (0,1)-(0,0) matches start through its end point
                            // and inserts (0,1); the next pass finds nothing, giving
                            // (0,1),(0,0),(1,0),(2,0). When several unused lines touch the same
                            // end, the first in list order is joined and the others are left for
                            // later chains.
                            do
                            {
                                joined = false;
                                foreach (ExplodeLines item2 in listLines)
                                {
                                    if (item2.isUsed)
                                        continue;

                             


                                    // su v jednom smere
                                    // bod start co sa ziadne neberie
                                    //  end.IsEqualTo(item.l.EndPoint) je to iste veci ako angle je 180
                                    //  <----------
                                    //              --------------->
                                    if (start.IsEqualTo(item2.l.StartPoint))
                                    {
                                        // The start tests come first, so a line touching both open
                                        // ends, which closes a loop, is added at the front and the
                                        // polyline repeats its end point instead of being marked
                                        // Closed.
                                        points.Insert(0, new Point2d(item2.l.EndPoint.X, item2.l.EndPoint.Y));
                                        item2.isUsed = true;
                                        start = item2.l.EndPoint;                        
                                        joined = true;

                                    }
                                    else if (start.IsEqualTo(item2.l.EndPoint))
                                    {
                                        // Mirror case: the line meets the chain start with its end
                                        // point, so its start point is prepended and becomes the
                                        // new start.
                                        points.Insert(0, new Point2d(item2.l.StartPoint.X, item2.l.StartPoint.Y));
                                        item2.isUsed = true;
                                        start = item2.l.StartPoint;                         
                                        joined = true;

                                    }
                                    else if (end.IsEqualTo(item2.l.StartPoint))
                                    {
                                        // The line continues from the chain's end; its end point
                                        // is appended and becomes the new end.
                                        points.Add(new Point2d(item2.l.EndPoint.X, item2.l.EndPoint.Y));
                                        item2.isUsed = true;
                                        end = item2.l.EndPoint;                            
                                        joined = true;

                                    }
                                    else if (end.IsEqualTo(item2.l.EndPoint))
                                    {
                                        // A reversed line at the end: its start point is appended,
                                        // so the path runs in one direction even when source lines
                                        // point against it.
                                        points.Add(new Point2d(item2.l.StartPoint.X, item2.l.StartPoint.Y));
                                        item2.isUsed = true;
                                        end = item2.l.StartPoint;                               
                                        joined = true;

                                    }
                                    else // su pre seba 
                                    {
                                        //  end.IsEqualTo(item.l.StartPoint) je to iste veci ako angle angle je 0
                                        //  >---------------->
                                        //               --------------->
                                    }

                                }
                            } while (joined);


                            // Vertices go in list order with zero bulge and zero widths, so every
                            // segment is straight; the polyline's Elevation is left at its
                            // default.
                            int i = 0;
                            foreach (Point2d point in points)
                            {
                                pl.AddVertexAt(i, point, 0, 0d, 0d);
                                i++;
                            }
                            // The layer suffix is the CodeName of a feature line having a point at
                            // either chain end. Each match overwrites the previous one, so the
                            // last match in baseline, feature line and point order wins; with no
                            // match the suffix stays empty and the layer name is the resource
                            // string alone.
                            string codeName = "";
                            foreach (Baseline bs in corr.Baselines)
                            {
                                foreach (FeatureLineCollection featureLines in bs.MainBaselineFeatureLines.FeatureLineCollectionMap)
                                {
                                    foreach (CorridorFeatureLine fl in featureLines)
                                    {
                                        foreach (FeatureLinePoint point in fl.FeatureLinePoints)
                                        {
                                            if (start.IsEqualTo(point.XYZ) || end.IsEqualTo(point.XYZ))
                                            {
                                                codeName = fl.CodeName;
                                            }
                                        }
                                    }


                                }

                            }



                            // The chained edge is placed on a layer named from the corridor
                            // resource string plus the code name, with the corridor layer's color.
                            pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_KORIDOR", Commands.currentCulture) + codeName, ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                   Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

                            btr.AppendEntity(pl);
                            tr.AddNewlyCreatedDBObject(pl, true);

                        }


                    }

                }


               // Gradings and sample-line label groups are not reached through cdoc; SelectAll
               // scans the whole drawing with a type filter instead, without prompting the user.
               Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor; //Creates a selection filter for grading objects
                // DXF group code 0 matches the object type name, so only objects of this type are
                // selected.
                Autodesk.AutoCAD.DatabaseServices.TypedValue[] typedVal = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1] { new Autodesk.AutoCAD.DatabaseServices.TypedValue(0, "AECC_GRADING") };
                Autodesk.AutoCAD.EditorInput.SelectionFilter selFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(typedVal);
                Autodesk.AutoCAD.EditorInput.PromptSelectionResult selRes = ed.SelectAll(selFilter);//Checks if selected nothing

                // SelectAll reports OK only when at least one object matched; otherwise this block
                // is skipped and selRes.Value is not read.
                if (selRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    //Loops through the selected grading objects
                    foreach (ObjectId temp in new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection((selRes.Value.GetObjectIds())))
                    {
                        DBObject tempObject = temp.GetObject(OpenMode.ForWrite);
                        Grading grading = tempObject as Grading;
                        // The grading's layer color is used for every entity produced from this
                        // grading.
                        LayerTableRecord ltr = grading.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;
                        //Creates a DBObjectCollection
                        DBObjectCollection tempObjects = new DBObjectCollection();
                        // Explode returns new objects outside the database, and each kind is
                        // handled differently below: lines are copied, 2D polylines are adopted as
                        // they are, and 3D polylines are rebuilt.
                        grading.Explode(tempObjects);
                        foreach (Autodesk.AutoCAD.DatabaseServices.Line l in tempObjects.OfType<Autodesk.AutoCAD.DatabaseServices.Line>().ToList())
                        {
                            // A fresh Line with both Z values at 0 takes the place of the exploded
                            // one, which is disposed after use because it is not added to the
                            // database.
                            Autodesk.AutoCAD.DatabaseServices.Line line = new Autodesk.AutoCAD.DatabaseServices.Line();
                            line.StartPoint = new Point3d(l.StartPoint.X, l.StartPoint.Y, 0);
                            line.EndPoint = new Point3d(l.EndPoint.X, l.EndPoint.Y, 0);

                            line.ColorIndex = 256;

                            line.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_ZEMNI_TELESO", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

                             btr.AppendEntity(line);
                             tr.AddNewlyCreatedDBObject(line, true);
                             l.Dispose();
                        }

                        // Exploded Polyline objects are not yet in the database, so they are
                        // flattened and appended directly rather than copied; model space then
                        // owns them, and they are not disposed.
                        foreach (Polyline pl in tempObjects.OfType<Polyline>().ToList())
                        {
                            // sa rovna svojej rovine  
                            pl.Elevation = 0;
                            // farba sa vezme z grading by layer
                            pl.ColorIndex = 256;
                            // sa priradi ku grading layer
                            pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_ZEMNI_TELESO", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

                             btr.AppendEntity(pl);
                             tr.AddNewlyCreatedDBObject(pl, true);
                        }

                        // A 3D polyline is rebuilt vertex by vertex as a lightweight Polyline,
                        // dropping each Z, and the exploded original is disposed after its copy is
                        // appended.
                        foreach (Polyline3d poly3d in tempObjects.OfType<Polyline3d>().ToList())
                        {
                            Polyline pl = new Polyline();

                            int j = 0;
                            // firstVertex holds the first enumerated vertex; it is read only when
                            // the source is closed.
                            PolylineVertex3d firstVertex = null;
                            
                            // Vertices are copied in order; firstVertex closes the copy of a closed polyline.
                            foreach (PolylineVertex3d item in poly3d)
                            {
                                if (j == 0)
                                    firstVertex = item;

                                pl.AddVertexAt(j, new Point2d(item.Position.X, item.Position.Y), 0.0, 0, 0);
                                j++;
                            }

                            //ak je polyline closed.
                            if (poly3d.Closed)
                            {
                                // A closed source is reproduced by repeating its first vertex at
                                // the end rather than by setting Closed; a closed square of 4
                                // vertices becomes an open polyline of 5 vertices whose last
                                // equals its first.
                                pl.AddVertexAt(j, new Point2d(firstVertex.Position.X, firstVertex.Position.Y), 0.0, 0, 0);
                            }

                            // sa rovna svojej rovine  
                            pl.Elevation = 0;
                            // farba sa vezme z grading by layer
                            pl.ColorIndex = 256;
                            // sa priradi ku grading layer
                            pl.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_ZEMNI_TELESO", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                             
                             btr.AppendEntity(pl);
                             tr.AddNewlyCreatedDBObject(pl, true);
                             poly3d.Dispose();
                        }
                    }

                }

                //Creates a selection filter for labeling objects
                Autodesk.AutoCAD.DatabaseServices.TypedValue[] trFilter = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1] { new Autodesk.AutoCAD.DatabaseServices.TypedValue(0, "AECC_SAMPLELINE_LABELING") };
                SelectionFilter labelFilter = new SelectionFilter(trFilter);
                // selRes is reused for the label query; the grading result it held is no longer
                // needed here.
                selRes = ed.SelectAll(labelFilter);//Checks if selected nothing
                if (selRes.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    //Loops through the selected labeling objects
                    foreach (ObjectId temp in new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection((selRes.Value.GetObjectIds())))
                    {
                        // Each label group is opened for write through tr before being exploded,
                        // in the same way as the gradings.
                        DBObject tempObject = temp.GetObject(OpenMode.ForWrite);
                        SampleLineLabelGroup labelGroup = tempObject as SampleLineLabelGroup;


                        DBObjectCollection tempObjects = new DBObjectCollection();
                        //Explodes the labeling object
                        labelGroup.Explode(tempObjects);
                        // Each exploded piece is treated as a block reference and exploded again;
                        // of its contents only Line and MText objects are used.
                        foreach (DBObject t in tempObjects)
                        {
                            //Explodes the block reference
                            BlockReference blockReference = t as BlockReference;
                            DBObjectCollection tempObjects2 = new DBObjectCollection();
                            blockReference.Explode(tempObjects2);
                            foreach (DBObject l in tempObjects2)
                            {
                                if (l is Autodesk.AutoCAD.DatabaseServices.Line)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.Line line = l as Autodesk.AutoCAD.DatabaseServices.Line;
                                    // Unlike the other passes, the color comes from each line's
                                    // own layer, read before LayerId is overwritten on the next
                                    // statement.
                                    LayerTableRecord ltr = line.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;

                                    //vytvori layer a priradi to ako lini layer
                                    line.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_KORIDOR_POPIS", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
                                    // nastavi aby farbu malo podla layeru
                                    line.ColorIndex = 256;
                                    // The exploded line itself is appended rather than a copy, so
                                    // its coordinates, including Z, stay as the label block
                                    // produced them.
                                    btr.AppendEntity(line);
                                    tr.AddNewlyCreatedDBObject(line, true);
                                }
                                if (l is MText)
                                {
                                    MText mText = l as MText;
                                    LayerTableRecord ltr = mText.LayerId.GetObject(OpenMode.ForRead) as LayerTableRecord;

                                    // Only the DBText objects among the exploded results are used;
                                    // each goes on the label layer with ByLayer color and is
                                    // appended, while the MText itself is not appended.
                                    DBObjectCollection tempObjects3 = new DBObjectCollection();
                                    // z mtextu robi dbtext
                                    mText.Explode(tempObjects3);
                                    foreach (DBText dbText in tempObjects3.OfType<DBText>())
                                    {
                                        dbText.LayerId = AutoCadUtils.getLayer(Commands.resMan.GetString("CONVERT_TO2D_2D_KORIDOR_POPIS", Commands.currentCulture), ltr.Color.ColorValue.R, ltr.Color.ColorValue.G, ltr.Color.ColorValue.B,
                                            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager, Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);

                                        dbText.ColorIndex = 256;
                                        btr.AppendEntity(dbText);
                                        tr.AddNewlyCreatedDBObject(dbText, true);
                                    }
                                }
                            }

                        }
                    }
                }

                // Commit is where the work of all five passes is kept; an exception anywhere above
                // skips it, and the transaction is disposed unfinished.
                tr.Commit();
            }
        }

    }
}
