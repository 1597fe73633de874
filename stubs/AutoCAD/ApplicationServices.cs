// Stand-in for the AutoCAD .NET API (AutoCAD is the host program and is not rebuilt): the
// application, its documents and the runtime types that a plug-in is loaded through.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, Session = 0x200000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal)
        {
        }

        /// <summary>
        /// The flags are dropped in this stub; AutoCAD's attribute keeps them.
        /// </summary>
        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Document()
        {
            Database = new Database();
            Editor = new Editor(Database);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;

        // Stand-in: what was sent to the command line, in order.
        public List<string> SentStrings { get; } = new List<string>();

        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>
        /// This stub prints and records the string at once, while AutoCAD queues it to run at the
        /// command line.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            Console.Write(command);
            SentStrings.Add(command);
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        /// <summary>
        /// Disposing does nothing here; in AutoCAD it releases the lock on the document.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; } = new Document();
    }

    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static void LoadPartialMenu(string fileName) => Console.WriteLine("Partial menu loaded: " + fileName);

        public static void UnloadPartialMenu(string fileName) => Console.WriteLine("Partial menu unloaded: " + fileName);
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }
}
