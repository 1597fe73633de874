// Stand-in for the AutoCAD .NET API (AutoCAD is the host program and is not rebuilt): the editor's
// selection prompts.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { OK, Cancel, Error }

    public class SelectionFilter
    {
        private readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value)
        {
            values = value;
        }

        // Group code 0 names the DXF type.
        internal bool Matches(DBObject obj) =>
            values.Where(v => v.TypeCode == 0).All(v => string.Equals((string)v.Value, obj.DxfName, StringComparison.OrdinalIgnoreCase));
    }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;

        internal SelectionSet(ObjectId[] ids)
        {
            this.ids = ids;
        }

        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }
        public SelectionSet Value { get; }
    }

    public class Editor
    {
        private readonly Database database;
        private readonly Queue<ObjectId[]> picks = new Queue<ObjectId[]>();

        internal Editor(Database database)
        {
            this.database = database;
        }

        // Stand-in for the mouse: the objects that the user picks at the next selection prompt.
        public void QueueSelection(params ObjectId[] ids) => picks.Enqueue(ids);

        public PromptSelectionResult SelectAll(SelectionFilter filter) =>
            Select(database.ModelSpace.Cast<ObjectId>(), filter);

        // Nothing queued answers as a cancelled prompt.
        public PromptSelectionResult GetSelection(SelectionFilter filter) =>
            picks.Count == 0 ? new PromptSelectionResult(PromptStatus.Cancel, null) : Select(picks.Dequeue(), filter);

        private static PromptSelectionResult Select(IEnumerable<ObjectId> ids, SelectionFilter filter)
        {
            ObjectId[] selected = ids.Where(id => filter.Matches(id.GetObject(OpenMode.ForRead))).ToArray();
            return selected.Length == 0
                ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }
    }
}
