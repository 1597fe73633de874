// Stand-in for the AutoCAD customization API (AcCui; AutoCAD is the host program and is not
// rebuilt). A .cuix file here is plain XML:
// <CustomizationSection MenuGroup="..."><RibbonPanelSource Id="..." Text="...">
//   <RibbonCommandButton Id="..." Text="..." TooltipTitle="..." HelpString="..." Macro="..."/>
// </RibbonPanelSource></CustomizationSection>
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.AutoCAD.Customization
{
    public class CustomizationSection
    {
        private readonly string fileName;
        private readonly XDocument document;

        public CustomizationSection(string fileName)
        {
            this.fileName = fileName;
            document = XDocument.Load(fileName);
            MenuGroup = new MenuGroup((string)document.Root.Attribute("MenuGroup"));
        }

        public MenuGroup MenuGroup { get; }
        public bool IsModified { get; internal set; }

        internal RibbonPanelSource GetPanel(string panelId)
        {
            XElement panel = document.Root.Elements("RibbonPanelSource").FirstOrDefault(e => (string)e.Attribute("Id") == panelId);
            return panel == null ? null : new RibbonPanelSource(this, panel);
        }

        public bool Save()
        {
            document.Save(fileName);
            IsModified = false;
            return true;
        }
    }

    public class MenuGroup
    {
        internal MenuGroup(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public static class RibbonRoot
    {
        public static RibbonPanelSource FindPanelSource(Collection<CustomizationSection> sections, string menuGroupName, string panelId) =>
            sections.Where(s => s.MenuGroup.Name == menuGroupName).Select(s => s.GetPanel(panelId)).FirstOrDefault(p => p != null);
    }

    public class RibbonItem
    {
        internal readonly CustomizationSection section;
        internal readonly XElement element;

        internal RibbonItem(CustomizationSection section, XElement element)
        {
            this.section = section;
            this.element = element;
        }

        public string Text
        {
            get => Get("Text");
            set => Set("Text", value);
        }

        internal string Get(string name) => (string)element.Attribute(name);

        // A change marks the section modified.
        internal void Set(string name, string value)
        {
            if (Get(name) == value)
                return;
            element.SetAttributeValue(name, value);
            section.IsModified = true;
        }
    }

    public class RibbonPanelSource : RibbonItem
    {
        internal RibbonPanelSource(CustomizationSection section, XElement element) : base(section, element)
        {
        }

        public RibbonItem FindItem(string itemId)
        {
            XElement item = element.Elements().FirstOrDefault(e => (string)e.Attribute("Id") == itemId);
            // In this stub, any child element with that Id comes back as a command button,
            // whatever its element name. AutoCAD's FindItem returns the item as its own type.
            return item == null ? null : new RibbonCommandButton(section, item);
        }
    }

    public class RibbonCommandButton : RibbonItem
    {
        internal RibbonCommandButton(CustomizationSection section, XElement element) : base(section, element)
        {
        }

        public string TooltipTitle
        {
            get => Get("TooltipTitle");
            set => Set("TooltipTitle", value);
        }

        /// <summary>
        /// This stub's macro reads and writes its help string on the button's own XML element. It
        /// keeps no separate macro record.
        /// </summary>
        public MenuMacro GetMenuMacro() => new MenuMacro(new Macro(this));
    }

    public class MenuMacro
    {
        internal MenuMacro(Macro macro)
        {
            this.macro = macro;
        }

        public Macro macro { get; }
    }

    public class Macro
    {
        private readonly RibbonCommandButton button;

        internal Macro(RibbonCommandButton button)
        {
            this.button = button;
        }

        public string HelpString
        {
            get => button.Get("HelpString");
            set => button.Set("HelpString", value);
        }
    }
}
