/*
 * Checks three things. Start under different keyboard layouts chooses the resource strings and
 * saves the ribbon file. A gated command refuses to run when the licence DLL is missing or
 * invalid. Each Lisp-backed command sends its own call to the command line. The tests share the
 * install folder and the static Commands state.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Xunit;

namespace CivilTools2013.Tests
{
    public class StartupTests
    {
        [Theory]
        [InlineData("00000405", "2D_BODY", "Povrch", "2D texty\ndo 3D")]
        [InlineData("0000041b", "2D_BODY", "Povrch", "2D texty\ndo 3D")]
        [InlineData("00000409", "2D_POINTS", "Surface", "2D texts\nto 3D")]
        public void Initialize_TakesTheKeyboardLayoutsLanguageAndSavesTheRibbon(string layout, string pointLayer, string panelText, string buttonText)
        {
            Plugin.Start(layout);

            // Reading the .cuix back from the install folder checks that the ribbon was saved to
            // disk, not only changed in memory.
            var saved = new CustomizationSection(Path.Combine(Commands.installFolder, "CivilTools2013.cuix"));
            RibbonPanelSource panel = Commands.GetRibbonPanel(saved, "RBN_190_05991");
            // Layouts "00000405" and "0000041b" give the same strings, and "00000409" gives the
            // other set.
            Assert.Equal(pointLayer, Commands.resMan.GetString("CONVERT_TO2D_2D_BODY", Commands.currentCulture));
            Assert.Equal(panelText, panel.Text);
            Assert.Equal(buttonText, ((RibbonCommandButton)panel.FindItem("RBN_190_680FA")).Text);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GatedCommand_RefusesWithoutTheLicenceDll(bool fileWithWrongCrc)
        {
            Document doc = Plugin.Start();
            // The DLL name depends on the process bitness: an 8-byte pointer means a 64-bit
            // process.
            string licenceDll = Path.Combine(Commands.installFolder, IntPtr.Size == 8 ? "lmsdll_EN_64.dll" : "lmsdll_EN.dll");
            // With false no file exists at all; with true the file exists but holds only three
            // arbitrary bytes.
            if (fileWithWrongCrc)
                File.WriteAllBytes(licenceDll, new byte[] { 1, 2, 3 });
            try
            {
                new Commands().csct_chelev();
            }
            finally
            {
                // The file is deleted even if the command throws, so later tests never see it.
                File.Delete(licenceDll);
            }

            // Start left the flag null, and the failed check must turn it to false.
            Assert.False(Commands.isLicenceValid);
            Assert.Empty(doc.SentStrings);
        }

        [Theory]
        [InlineData("csct_chelev")]
        [InlineData("csct_txt2z")]
        [InlineData("csct_sprx")]
        [InlineData("csct_hordist")]
        [InlineData("csct_SurfacePoints")]
        [InlineData("csct_implode")]
        [InlineData("csct_Rozsireni")]
        public void LispCommand_SendsItsCallToTheCommandLine(string command)
        {
            Document doc = Plugin.Start();
            Commands.isLicenceValid = true;

            // The command is called by name through reflection, as a public parameterless instance
            // method.
            typeof(Commands).GetMethod(command).Invoke(new Commands(), null);

            // For example, "csct_chelev" must send exactly "(csct_chelev)\n", and nothing else.
            Assert.Equal(new[] { "(" + command + ")\n" }, doc.SentStrings);
        }
    }
}
