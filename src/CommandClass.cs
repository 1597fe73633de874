/*
 * Defines an AutoCAD extension that localises its ribbon and exposes commands, some of which need
 * a license. When AutoCAD loads it, Initialize reads the user's keyboard layouts to choose Czech
 * or English. It then picks the native licensing library and its expected CRC32 to match that
 * language and the process bitness, and rewrites the ribbon labels in the CUIX file that sits
 * beside the assembly. Each licensed command calls checkLicense32 once per session and caches the
 * result in isLicenceValid. The check verifies the library's checksum, binds its exports through
 * NativeMethods and compares the returned magic number. Initialize must run before any command,
 * because it sets resMan, currentCulture and the library path and checksum.
 */
using System;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using System.Runtime.InteropServices;

using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.IO;
using Autodesk.AutoCAD.Customization;
using Microsoft.Win32;
using Communication.IO.Tools;

namespace CivilTools2013
{
    /// <summary>
    /// AutoCAD calls Initialize when it loads the assembly and Terminate when it unloads it, and it
    /// dispatches each CommandMethod below to this class. All shared state is held in static
    /// fields, so every command instance sees the same license result, culture and library
    /// settings.
    /// </summary>
    public class Commands : IExtensionApplication
    {
        /// <summary>
        /// Seed value for the out parameter of LMS_Check; the license is accepted only if the call
        /// replaces it with RET_MAGIC_NUMBER.
        /// </summary>
        const UInt64 MAGIC_NUMBER = 12345;
        const UInt64 RET_MAGIC_NUMBER = 54321;
        public const int RTLONG = 5010;
        public const int RTSTR = 5005;
        public const int RTNORM = 5100;
        /// <summary>
        /// Full path of this assembly, used to find the folder where the licensing library and the
        /// CUIX file are installed.
        /// </summary>
        static string AddInPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
        public static string installFolder = Path.GetDirectoryName(AddInPath);
        /// <summary>
        /// This default path and checksum are overwritten in Initialize, so crc() and
        /// checkLicense32 test whichever pair Initialize chose.
        /// </summary>
        private static string LMS_DLL_NAME = installFolder + "\\lmsdll_CZ_64.dll";
        /// <summary>
        /// Expected CRC32 of the file at LMS_DLL_NAME; crc() rejects the library unless the
        /// computed value equals this exactly.
        /// </summary>
        private static UInt64 LMS_DLL_CRC = 3086724706;
        /// <summary>
        /// Set in Initialize to cs-CZ or en-US and used to choose help pages and resource strings;
        /// it stays null until Initialize has run.
        /// </summary>
        public static CultureInfo currentCulture;

        public static ResourceManager resMan;

        /// <summary>
        /// Tri-state cache: null means no check has run yet, and true or false is the result of the
        /// first check. Nothing here resets it, so the first outcome holds for the rest of the
        /// session.
        /// </summary>
        public static bool? isLicenceValid = null;

        [CommandMethod("csct_helpdesk", CommandFlags.Session | CommandFlags.Modal)]
        public void csct_helpdesk()
        {
            // The URL is passed as the file name, so the operating system shell opens it with the
            // default browser; no license check is done for this command.
            Process ps = new Process();
            ps.StartInfo.FileName = "http://helpdesk.ralderio.example ";
            ps.Start();
        }
        [CommandMethod("csct_napoveda", CommandFlags.Session | CommandFlags.Modal)]
        public void csct_napoveda()
        {
            Process ps;
            // Compares culture names, so only the cs-CZ culture set in Initialize leads to the
            // Czech page; en-US and any other culture get the English page.
            if (currentCulture.TextInfo.CultureName == "cs-CZ")
            {
                ps = new Process();
                ps.StartInfo.FileName = "http://www.ralderio.example/civiltools?ver=1.0";
                ps.Start();
            }
            else
            {
                ps = new Process();
                ps.StartInfo.FileName = "http://www.ralderio.example/civiltoolsen?ver=1.0";
                ps.Start();
            }
        }
        [CommandMethod("csct_convert_to2D", CommandFlags.Session | CommandFlags.Modal)]
        public void csct_convert_to2D()
        {
            // Runs the native conversion command from Command_CONVERT_TO2D, and only after the
            // license gate below passes.
            Command_CONVERT_TO2D cmd;

            // The first licensed command in a session runs the full native check, and every later
            // command reuses the cached answer without loading anything again.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            // If the license is invalid the command returns without any message or output.
            if (isLicenceValid.Value)
            {
                cmd = new Command_CONVERT_TO2D();
                cmd.CONVERT_TO2D();
            }
        }
        [CommandMethod("csct_explode_sectionview", CommandFlags.Session | CommandFlags.Modal)]
        public void csct_explode_sectionview()
        {
            Command_EXPLODE_SECTIONVIEW cmd;
            // Same cached license gate as csct_convert_to2D, run before a section view is
            // exploded.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {

                cmd = new Command_EXPLODE_SECTIONVIEW();
                cmd.EXPLODE_SECTIONVIEW();
            }
        }

        /// <summary>
        /// No flags are given, so this command uses AutoCAD's default document context, unlike the
        /// session commands above.
        /// </summary>
        [CommandMethod( "csct_chelev")]
        public void csct_chelev()
        {
            // Same cached license gate; the first call in a session may load and verify the native
            // library.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {

                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues the AutoLISP expression (csct_chelev) on the command line of the active
                // document. The arguments ask AutoCAD to activate the document, not to wrap up an
                // inactive one, and not to echo the text. The work is done by the LISP function of
                // that name after this method returns.
                doc.SendStringToExecute("(csct_chelev)\n", true, false, false);
            }

        }
        [CommandMethod("csct_txt2z")]
        public void csct_txt2z()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_txt2z) for AutoLISP; if the license check failed, nothing is sent.
                doc.SendStringToExecute("(csct_txt2z)\n", true, false, false);
            }
        }
        [CommandMethod("csct_sprx")]
        public void csct_sprx()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_sprx) for AutoLISP without echoing it, so the user does not see the
                // expression typed on the command line.
                doc.SendStringToExecute("(csct_sprx)\n", true, false, false);
            }
        }
        [CommandMethod("csct_hordist")]
        public void csct_hordist()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {



                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_hordist) for AutoLISP in the active document.
                doc.SendStringToExecute("(csct_hordist)\n", true, false, false);
            }
        }
        [CommandMethod("csct_SurfacePoints")]
        public void csct_SurfacePoints()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_SurfacePoints) for AutoLISP. The LISP name must match this spelling
                // exactly, including its capital letters.
                doc.SendStringToExecute("(csct_SurfacePoints)\n", true, false, false);
            }
        }
        [CommandMethod("csct_implode")]
        public void csct_implode()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_implode) for AutoLISP in the active document.
                doc.SendStringToExecute("(csct_implode)\n", true, false, false);
            }
        }
        [CommandMethod("csct_Rozsireni")]
        public void csct_Rozsireni()
        {
            // Same cached license gate as the other forwarding commands.
            if (!isLicenceValid.HasValue)
            {
                if (checkLicense32())
                {
                    isLicenceValid = true;
                }
                else
                {
                    isLicenceValid = false;
                }
            }
            if (isLicenceValid.Value)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                // Queues (csct_Rozsireni) for AutoLISP in the active document.
                doc.SendStringToExecute("(csct_Rozsireni)\n", true, false, false);
            }
        }

        /// <summary>
        /// Runs once when AutoCAD loads the assembly. It fixes the language, the licensing library
        /// and its checksum, and the ribbon labels before any command can run.
        /// </summary>
        public void Initialize()
        {
            // Loads the CivilTools2013.Messages resources embedded in this assembly;
            // checkLicense32 reads its license text and URL from them.
            resMan = new ResourceManager("CivilTools2013.Messages", typeof(Commands).Assembly);

            RegistryKey Key = Registry.CurrentUser;
            // Each value under this key holds one installed keyboard layout ID. The loop below
            // sets MyFlag if any of them equals one of the two listed IDs. For example, values
            // "00000409" and "00000405" would set MyFlag to true.
            RegistryKey Key1 = Key.OpenSubKey("Keyboard Layout\\Preload");
            String[] Values = Key1.GetValueNames();
            bool MyFlag = false;
            foreach (String s in Values)
            {
                String s1 = Key1.GetValue(s).ToString();
                // GetValue returns an object, so it is converted to a string and compared as text,
                // and the comparison is case-sensitive.
                if (s1 == "00000405" || s1 == "0000041b")
                {
                    MyFlag = true;
                }
            }
            if (MyFlag)
            {
                currentCulture = new CultureInfo("cs-CZ");
                // IntPtr.Size is 8 only in a 64-bit process, and LoadLibrary must load a library
                // of the same bitness. Each of the four library files has its own expected
                // checksum, so a file and its constant must always be changed together.
                if (IntPtr.Size == 8)
                {
                   LMS_DLL_NAME = installFolder + "\\lmsdll_CZ_64.dll";
                   LMS_DLL_CRC = 3565445828;
                }
                else
                {
                    LMS_DLL_NAME = installFolder + "\\lmsdll_CZ.dll";
                    LMS_DLL_CRC = 3808322104;
                }
            }
            else
            {
                currentCulture = new CultureInfo("en-US");
                if (IntPtr.Size == 8)
                {
                    LMS_DLL_NAME = installFolder + "\\lmsdll_EN_64.dll";
                    LMS_DLL_CRC = 1309318828;
                }
                else
                {
                    LMS_DLL_NAME = installFolder + "\\lmsdll_EN.dll";
                    LMS_DLL_CRC = 300245418;
                }
            }

            // The CUIX partial customization file is expected to sit in the same folder as the
            // assembly, under a fixed name.
            var assemblyPart = typeof(Commands).Assembly.Location;
            var cuiFilePath = Path.GetDirectoryName(assemblyPart) + "\\CivilTools2013.cuix";
            var cs = new CustomizationSection(cuiFilePath);

            // Panels and items are found by their element IDs in the CUIX, not by their visible
            // names, so the texts can be rewritten freely without breaking these lookups.
            RibbonPanelSource surfacePanel = GetRibbonPanel(cs, "RBN_190_05991");
            if (MyFlag)
            {
                surfacePanel.Text = "Povrch";
            }
            else
            {
                surfacePanel.Text = "Surface";
            }
            // Items that are not found are skipped, so a missing button simply keeps its stored
            // labels.
            RibbonItem textsTo3DItem = surfacePanel.FindItem("RBN_190_680FA");
            if (textsTo3DItem != null)
            {
                // The item is treated as a command button. Its menu macro's HelpString, its
                // tooltip title and its label are all replaced with the text for the language
                // chosen above.
                var button = textsTo3DItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Převede 2D texty výšek bodů na 3D body a změní výšku textu";
                    button.TooltipTitle = "2D texty do 3D";
                    // The newline splits the label over two lines on the ribbon button.
                    button.Text = "2D texty\ndo 3D";
                }
                else
                {
                    menuMacro.macro.HelpString = "Convert 2D texts with points elevation to the 3D points and change text elevation.";
                    button.TooltipTitle = "2D texts to 3D";
                    button.Text = "2D texts\nto 3D";
                }
            }
            RibbonItem surfacePointsItem = surfacePanel.FindItem("RBN_190_A351B");
            if (surfacePointsItem != null)
            {
                var button = surfacePointsItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Z vybraného povrchu vytvoří skupinu COGO bodů";
                    button.TooltipTitle = "COGO body z povrchu";
                    button.Text = "COGO body\nz povrchu";
                }
                else
                {
                    menuMacro.macro.HelpString = "Create group of COGO points from selected surface .";
                    button.TooltipTitle = "COGO points from surface";
                    button.Text = "COGO points\nfrom surface";
                }
            }
            // The contour button's label has no newline, so it is shown on a single line.
            RibbonItem contourElevationsItem = surfacePanel.FindItem("RBN_190_F7E26");
            if (contourElevationsItem != null)
            {
                var button = contourElevationsItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Přiřadí 2D křivkám=vrstevnicím stupňovitě výšku Z v zadaném intervalu";
                    button.TooltipTitle = "Změnit výšku vrstevnic";
                    button.Text = "Změnit výšku vrstevnic";
                }
                else
                {
                    menuMacro.macro.HelpString = "Assign gradually elevation in selected range to the 2D polylines/contours";
                    button.TooltipTitle = "Change elevations of contours";
                    button.Text = "Change elevations of contours";
                }
            }
            // Alignment panel: same pattern of panel title first, then each known button.
            RibbonPanelSource alignmentPanel = GetRibbonPanel(cs, "RBN_190_0A872");
            if (MyFlag)
            {
                alignmentPanel.Text = "Trasa";
            }
            else
            {
                alignmentPanel.Text = "Alignment";
            }
            RibbonItem wideningItem = alignmentPanel.FindItem("RBN_190_65490");
            if (wideningItem != null)
            {
                var button = wideningItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Vytvoří odsazenou křívku s lineárními náběhy";
                    button.TooltipTitle = "Lineární rozšíření";
                    button.Text = "Lineární\nrozšíření";
                }
                else
                {
                    menuMacro.macro.HelpString = "Create offset polyline with linear taper";
                    button.TooltipTitle = "Linear widening";
                    button.Text = "Linear\nwidening";
                }
            }

            // Sample lines panel: its Czech title is shorter than its English one.
            RibbonPanelSource sampleLinesPanel = GetRibbonPanel(cs, "RBN_190_F64CD");
            if (MyFlag)
            {
                sampleLinesPanel.Text = "SPR";
            }
            else
            {
                sampleLinesPanel.Text = "Sample lines";
            }
            RibbonItem renameItem = sampleLinesPanel.FindItem("RBN_190_7A6B2");
            if (renameItem != null)
            {
                var button = renameItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Hromadné přejmenování stop příčných řezů. Vzestupně sestupně nebo s předponou";
                    button.TooltipTitle = "Hromadné přejmenování";
                    button.Text = "Hromadné\npřejmenování";
                }
                else
                {
                    menuMacro.macro.HelpString = "Rename sample line names globally. Increasingly/decreasingly or with prefix";
                    button.TooltipTitle = "Rename globally";
                    button.Text = "Rename\nglobally";
                }
            }

            // Cross sections panel, holding the button that extracts section views.
            RibbonPanelSource crossSectionsPanel = GetRibbonPanel(cs, "RBN_190_233D7");
            if (MyFlag)
            {
                crossSectionsPanel.Text = "Příčné řezy";
            }
            else
            {
                crossSectionsPanel.Text = "Cross sections";
            }
            RibbonItem extractSectionViewItem = crossSectionsPanel.FindItem("RBN_190_FC3C5");
            if (extractSectionViewItem != null)
            {
                var button = extractSectionViewItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Převádí vybrané příčné řezy na jednoduché AutoCADovské entity. Aplikace je vhodná pro konečnou editaci řezů před tiskem, pokud je změna pouze lokálně u několika příčných řezů";
                    button.TooltipTitle = "Extrahovat příčné řezy";
                    button.Text = "Extrahovat\npříčné řezy";
                }
                else
                {
                    menuMacro.macro.HelpString = "Extract cross section views and convert them to the simple AutoCAD entities";
                    button.TooltipTitle = "Extract cross section view";
                    button.Text = "Extract cross\nsection view";
                }
            }

            // Utilities panel, holding the flatten, implode and 2D measuring buttons.
            RibbonPanelSource utilitiesPanel = GetRibbonPanel(cs, "RBN_190_E6AE3");
            if (MyFlag)
            {
                utilitiesPanel.Text = "Další nástroje a funkce";
            }
            else
            {
                utilitiesPanel.Text = "Utilities";
            }
            RibbonItem flattenItem = utilitiesPanel.FindItem("RBN_190_01E73");
            if (flattenItem != null)
            {
                var button = flattenItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Převádí Povrch, Body COGO, Koridor, zemní těleso a návrhové linie do 2D. Po převodu jsou do projektu přidány hladiny jednotlivých objektu kde je objekt zobrazen pomocí jednoduchých entit AutoCADu";
                    button.TooltipTitle = "Převod do 2D";
                    button.Text = "Převod do 2D";
                }
                else
                {
                    menuMacro.macro.HelpString = "Flatten Civil surfaces, COGO points, corridors, gradings, feature lines.Each object is place to its own layer and converted to the simple AutoCAD entities";
                    button.TooltipTitle = "Flatten Civil 3D entities";
                    button.Text = "Flatten\nCivil 3D entities";
                }
            }

            RibbonItem implodeItem = utilitiesPanel.FindItem("RBN_190_86AEC");
            if (implodeItem != null)
            {
                var button = implodeItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Složit entity s referenčním bodem, opak příkazu ROZLOŽ";
                    button.TooltipTitle = "Slož";
                    button.Text = "Slož";
                }
                else
                {
                    menuMacro.macro.HelpString = "Implode entities with reference point, the opposite of command EXPLODE";
                    button.TooltipTitle = "Implode";
                    button.Text = "Implode";
                }
            }

            RibbonItem measureItem = utilitiesPanel.FindItem("RBN_190_C1599");
            if (measureItem != null)
            {
                var button = measureItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Měření vzdálenosti ve 2D";
                    button.TooltipTitle = "Vzdálenost ve 2D";
                    button.Text = "Vzdálenost ve 2D";
                }
                else
                {
                    menuMacro.macro.HelpString = "Measure distance in 2D";
                    button.TooltipTitle = "Measure in 2D";
                    button.Text = "Measure in 2D";
                }
            }

            // The Online panel title is the same in both languages; only its buttons' texts
            // differ.
            RibbonPanelSource onlinePanel = GetRibbonPanel(cs, "RBN_190_FB602");
            if (MyFlag)
            {
                onlinePanel.Text = "Online";
            }
            else
            {
                onlinePanel.Text = "Online";
            }
            RibbonItem helpItem = onlinePanel.FindItem("RBN_190_FB59D");
            if (helpItem != null)
            {
                var button = helpItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Nápověda, nové verze a další informace k aplikaci RaldeRio Civil Tools, součásti bonusu CS+";
                    button.TooltipTitle = "Nápověda";
                    button.Text = "Nápověda";
                }
                else
                {
                    menuMacro.macro.HelpString = "Help, new versions and other information to RaldeRio Civil Tools";
                    button.TooltipTitle = "Help";
                    button.Text = "Help";
                }
            }

            RibbonItem helpdeskItem = onlinePanel.FindItem("RBN_190_30F71");
            if (helpdeskItem != null)
            {
                var button = helpdeskItem as RibbonCommandButton;
                var menuMacro = button.GetMenuMacro();
                if (MyFlag)
                {
                    menuMacro.macro.HelpString = "Technická podpora pro zákazníky firmy CAD Studio, VIP tipy a dokumenty, záznamy webinářů, utility";
                    button.TooltipTitle = "Helpdesk";
                    button.Text = "Helpdesk";
                }
                else
                {
                    menuMacro.macro.HelpString = "Technical support for CAD Studio customers, VIP tips and documents, utilities";
                    button.TooltipTitle = "Helpdesk";
                    button.Text = "Helpdesk";
                }
            }

            // Saves only when the section reports changes, which writes the translated labels back
            // into the CUIX file on disk. The last language chosen therefore persists in that file
            // between sessions.
            if (cs.IsModified)
            {
                cs.Save();

                // Refresh/reload the CUI, so that the changes are applied.
                Autodesk.AutoCAD.ApplicationServices.Application.UnloadPartialMenu(cuiFilePath);
                Autodesk.AutoCAD.ApplicationServices.Application.LoadPartialMenu(cuiFilePath);
            }

        }

        /// <summary>
        /// Gets the first ribbon panel with a matching panelName from the sections RibbonRoot in the order they get specified to this function.
        /// </summary>
        /// <param name="cs">CustomizationSection on which the RibbonRoot get accessed</param>
        /// <param name="panelName">Name that get matched to the IRibbonPanelSource.Name</param>
        /// <returns></returns>
        public static RibbonPanelSource GetRibbonPanel(CustomizationSection cs, string panelName)
        {
            // FindPanelSource takes a collection of sections, so the single section is wrapped in
            // one. The search is limited to that section's own menu group name.
            var sections = new System.Collections.ObjectModel.Collection<CustomizationSection> { cs };
            return RibbonRoot.FindPanelSource(sections, cs.MenuGroup.Name, panelName);
        }

        
        #region Terminate()
        /// <summary>
        /// Called by AutoCAD when the assembly is unloaded; the body is empty, so nothing is
        /// released here.
        /// </summary>
        public void Terminate()
        {
        }
        #endregion
        #region PROTECTED DLL METHODS

        /// <summary>
        /// Delegate types that mirror exports of the native licensing library. checkLicense32 turns
        /// the raw addresses from GetProcAddress into these delegates. Each parameter list and the
        /// StdCall convention must match the native export exactly, or the call can corrupt the
        /// stack.
        /// </summary>
        [UnmanagedFunctionPointer( CallingConvention.StdCall, CharSet = CharSet.Auto )]
        public delegate bool LMS_CRC2( out UInt64 iCRC );
        [UnmanagedFunctionPointer( CallingConvention.StdCall, CharSet = CharSet.Auto )]
        public delegate bool LMS_Check( string strAppName, string strGUID, int iVersion, string strInfo, out UInt64 iMagicNumber, string strProductUrl );
        /// <summary>
        /// The out parameters receive integer counters from the native side, and trialPeriod is
        /// passed in by value.
        /// </summary>
        [UnmanagedFunctionPointer( CallingConvention.StdCall, CharSet = CharSet.Auto )]
        public delegate bool LMS_DEMO_Check( string strAppName, string strGUID, out UInt64 iMagicNumber, out int iTotal, out int iRemain, out int iStat, int trialPeriod );
        [UnmanagedFunctionPointer( CallingConvention.StdCall, CharSet = CharSet.Auto )]
        public delegate int LMS_GetLicStat();
        [UnmanagedFunctionPointer( CallingConvention.StdCall, CharSet = CharSet.Auto )]
        public delegate int LMS_GetLicType();

        #endregion
        /// <summary>
        /// Main license checking function which invoke network licensing DLL
        /// </summary>
        /// <returns>true is license is valid and its CRC matches, false otherwise</returns>
        public bool checkLicense32()
        {
            // Verify the protected DLL before any of its code is loaded
            if (!crc())
            {
                // Rejects the library before LoadLibrary can run any of its code, so a file whose
                // checksum differs is never loaded.
                return false;
            }
            // Initialize protected DLL
            IntPtr ptrDLL = NativeMethods.LoadLibrary( LMS_DLL_NAME );
            // Get pointer of function LMS_Check from the DLL
            IntPtr ptrLMS_Check = NativeMethods.GetProcAddress( ptrDLL, "LMS_Check" );
            // Convert pointer to delegate - managed equivalent of function pointer
            LMS_Check lmsCheck = (LMS_Check)Marshal.GetDelegateForFunctionPointer( ptrLMS_Check, typeof( LMS_Check ) );
            // Get pointer of function LMS_GetLicStat from the DLL
            IntPtr ptrLMS_GetLicStat = NativeMethods.GetProcAddress( ptrDLL, "LMS_GetLicStat" );
            // Convert pointer to delegate - managed equivalent of function pointer
            LMS_GetLicStat lmsGetLicStat = (LMS_GetLicStat)Marshal.GetDelegateForFunctionPointer( ptrLMS_GetLicStat, typeof( LMS_GetLicStat ) );
            // Get pointer of function LMS_GetLicType from the DLL
            IntPtr ptrLMS_GetLicType = NativeMethods.GetProcAddress( ptrDLL, "LMS_GetLicType" );
            // Convert pointer to delegate - managed equivalent of function pointer
            LMS_GetLicType lmsGetLicType = (LMS_GetLicType)Marshal.GetDelegateForFunctionPointer( ptrLMS_GetLicType, typeof( LMS_GetLicType ) );
            // Get pointer of function LMS_DEMO_Check from the DLL
            IntPtr _ptrLMS_DEMO_Check = NativeMethods.GetProcAddress( ptrDLL, "LMS_DEMO_Check" );
            // Convert pointer to delegate - managed equivalent of function pointer
            LMS_DEMO_Check lmsDEMOCheck = (LMS_DEMO_Check)Marshal.GetDelegateForFunctionPointer( _ptrLMS_DEMO_Check, typeof( LMS_DEMO_Check ) );

            // Variable initial value to be returned by DLL call
            UInt64 iMagicNumber = MAGIC_NUMBER;
            // Any failure while marshalling or calling the native functions ends as false instead
            // of an exception inside the AutoCAD command.
            try
            {
                // Reads and hashes the file a second time after it has been loaded; a mismatch now
                // still rejects the license.
                if (crc())
                {
                    // Constants required by the DLL call
                    string strAppName = "Civil Tools";
                    string strAppGUID = "{00000000-0000-0000-0000-000000000000}";
                    // The version number is passed to LMS_Check together with the application
                    // name, GUID and the culture-specific license text and product URL.
                    int iAppVersion = 1;
                    // Both strings come from the Messages resources in currentCulture, so the text
                    // the library shows follows the language chosen in Initialize.
                    string strLicInfo = resMan.GetString("LMS licence", currentCulture);
                    string strURL = resMan.GetString("LMS app url", currentCulture);
                    // Both parts of the result matter: the call must return true, and it must also
                    // write the expected value through iMagicNumber.
                    if (lmsCheck( strAppName, strAppGUID, iAppVersion, strLicInfo, out iMagicNumber, strURL ))
                    {

                        // Because iMagicNumber starts at MAGIC_NUMBER (12345), a call that leaves
                        // it unchanged fails this comparison with RET_MAGIC_NUMBER (54321).
                        if (iMagicNumber == RET_MAGIC_NUMBER)
                        {
                            // Keys available
                            int available = lmsGetLicStat();
                            int licType = lmsGetLicType();
                            // This is the only path that returns true. The checksum matched on
                            // both reads, LMS_Check succeeded, and the magic number came back as
                            // expected.
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hashes the whole licensing library file and compares the result with LMS_DLL_CRC. For
        /// example, any change to the bytes of the selected file makes the computed value differ
        /// from the constant chosen in Initialize, so the method returns false.
        /// </summary>
        private static bool crc()
        {
            try
            {
                CRCTool T = new CRCTool();
                // Selects the standard CRC32 polynomial, the same variant used by Ethernet and
                // MPEG-2.
                T.Init(CRCTool.CRCCode.CRC32);  // {Ethernet, MPEG-2}
                // Reads the entire file into memory, so a missing or locked file throws here and
                // ends in the catch block.
                byte[] b = File.ReadAllBytes(LMS_DLL_NAME);
                // Table-driven CRC over all bytes; the 32-bit result is held in a UInt64 so it can
                // be compared directly with LMS_DLL_CRC.
                UInt64 dependencyCRC = T.crctablefast(b);
                if (dependencyCRC == LMS_DLL_CRC)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                // Any read or hashing error counts as a checksum failure, so the license check
                // fails instead of throwing.
                return false;
            }
        }
    }
    /// <summary>
    /// P/Invoke declarations for the Win32 calls that load a library by path and look up its
    /// exports by name.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// With no CharSet given, strings are marshalled as ANSI. The runtime then binds to the
        /// ANSI entry point, and LoadLibrary returns IntPtr.Zero if the file cannot be loaded.
        /// </summary>
        [DllImport( "kernel32.dll" )]
        public static extern IntPtr LoadLibrary( string dllToLoad );

        /// <summary>
        /// GetProcAddress accepts only ANSI export names, which matches the default marshalling
        /// here. It returns IntPtr.Zero if no export has that name.
        /// </summary>
        [DllImport( "kernel32.dll" )]
        public static extern IntPtr GetProcAddress( IntPtr hModule, string procedureName );

        [DllImport( "kernel32.dll" )]
        public static extern bool FreeLibrary( IntPtr hModule );
    }

}
