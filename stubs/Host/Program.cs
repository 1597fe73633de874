// Host example standing in for AutoCAD (the host program, not rebuilt here): it loads the plug-in
// DLL, calls Initialize() on its IExtensionApplication class, prints the ribbon that the .cuix
// beside the DLL then holds, and runs the commands typed on standard input, one a line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Win32;

namespace Host
{
    static class Program
    {
        static void Main(string[] args)
        {
            int option = Array.IndexOf(args, "--layout");
            string layout = option >= 0 && option + 1 < args.Length ? args[option + 1] : null;
            // Windows always has the keyboard layouts that Initialize reads; Mono's registry has not.
            using (RegistryKey preload = Registry.CurrentUser.CreateSubKey(@"Keyboard Layout\Preload"))
            {
                if (layout != null || preload.GetValue("1") == null)
                    preload.SetValue("1", layout ?? "00000409");
            }

            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CivilTools2013.dll");
            Assembly plugin = Assembly.LoadFrom(dll);
            Type application = plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t));
            ((IExtensionApplication)Activator.CreateInstance(application)).Initialize();
            PrintRibbon(Path.Combine(Path.GetDirectoryName(dll), "CivilTools2013.cuix"));

            var commands = plugin.GetTypes().SelectMany(t => t.GetMethods())
                .SelectMany(m => m.GetCustomAttributes<CommandMethodAttribute>().Select(a => new { a.GlobalName, Method = m }))
                .ToDictionary(c => c.GlobalName, c => c.Method, StringComparer.OrdinalIgnoreCase);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string name = line.Trim();
                if (name.Length == 0)
                    continue;
                Console.WriteLine("Command: " + name);
                MethodInfo method;
                if (!commands.TryGetValue(name, out method))
                {
                    Console.WriteLine("Unknown command \"" + name + "\".");
                    continue;
                }
                try
                {
                    method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                }
                catch (TargetInvocationException e)
                {
                    // AutoCAD reports a command's exception and goes on.
                    Console.WriteLine("Exception in " + name + ": " + e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                }
            }
        }

        static void PrintRibbon(string cuixPath)
        {
            Console.WriteLine("Ribbon in " + cuixPath + ":");
            foreach (XElement panel in XDocument.Load(cuixPath).Root.Elements("RibbonPanelSource"))
            {
                Console.WriteLine("  " + Text(panel, "Text"));
                foreach (XElement button in panel.Elements())
                    Console.WriteLine("    " + Text(button, "Text") + ": " + Text(button, "HelpString"));
            }
        }

        static string Text(XElement element, string attribute) => ((string)element.Attribute(attribute) ?? "").Replace('\n', ' ');
    }
}
