/*
 * Gives each test a fresh active drawing after running the plug-in's Initialize, and adds helpers
 * that create layers, append entities, and read back model space and the layer table. Start first
 * rewrites the keyboard layout preload key, because StartupTests shows that the layout chooses the
 * resource language. Start then clears the licence flag so that each test sets it itself. Model
 * space is always opened for write, so the same helper serves both adding and listing.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using Xunit;

// The plug-in and the stand-in host keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CivilTools2013.Tests
{
    // Starts the plug-in as AutoCAD does and gives the test a new active drawing.
    static class Plugin
    {
        public static Document Start(string layout = "00000409")
        {
            // The whole Preload key is removed first (with no error if it is missing), so "1" is
            // left as its only value.
            Registry.CurrentUser.DeleteSubKeyTree(@"Keyboard Layout\Preload", false);
            using (RegistryKey preload = Registry.CurrentUser.CreateSubKey(@"Keyboard Layout\Preload"))
                preload.SetValue("1", layout);
            // Initialize has to run before the document exists, matching the order in which the
            // host loads a plug-in.
            new Commands().Initialize();
            // The flag is reset so that licence state from an earlier test doesn't carry over.
            Commands.isLicenceValid = null;
            var doc = new Document();
            Application.DocumentManager.MdiActiveDocument = doc;
            return doc;
        }

        public static ObjectId Layer(Document doc, string name, byte red, byte green, byte blue)
        {
            var layers = (LayerTable)doc.Database.LayerTableId.GetObject(OpenMode.ForWrite);
            return layers.Add(new LayerTableRecord { Name = name, Color = Color.FromRgb(red, green, blue) });
        }

        public static T Add<T>(Document doc, T entity) where T : Entity
        {
            ModelSpaceRecord(doc).AppendEntity(entity);
            return entity;
        }

        /// <summary>
        /// Entities come back in the record's iteration order.
        /// </summary>
        public static List<Entity> ModelSpace(Document doc) =>
            ModelSpaceRecord(doc).Cast<ObjectId>().Select(id => (Entity)id.GetObject(OpenMode.ForRead)).ToList();

        public static LayerTableRecord LayerOf(Entity entity) => (LayerTableRecord)entity.LayerId.GetObject(OpenMode.ForRead);

        /// <summary>
        /// Names come back in layer table order, which ConvertTo2DTests asserts exactly.
        /// </summary>
        public static List<string> LayerNames(Document doc) =>
            ((LayerTable)doc.Database.LayerTableId.GetObject(OpenMode.ForRead)).Cast<ObjectId>()
                .Select(id => ((LayerTableRecord)id.GetObject(OpenMode.ForRead)).Name).ToList();

        private static BlockTableRecord ModelSpaceRecord(Document doc)
        {
            var blocks = (BlockTable)doc.Database.BlockTableId.GetObject(OpenMode.ForRead);
            // It is opened for write so that Add can append to the same record.
            return (BlockTableRecord)blocks[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite);
        }
    }
}
