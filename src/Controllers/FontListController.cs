using System.Collections.Generic;
using System.Linq;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    public delegate void SwitchToFontListDelegate(string fontListName);

    public interface IFontListController : IProjectController
    {
        void SwitchToFontList(string fontListName);
        IFontInstance GetFont(FontBaseTemplate webFontElement);
        void AddRegistry(IFontRegistry registry);
        void RemoveRegistry(IFontRegistry registry);
    }

    /// <summary>
    /// Keeps the current font list of the loaded project and makes the fonts of the elements.
    /// </summary>
    internal class FontListController : ProjectItemSwitchController<FontList, IFontRegistry>, IFontListController
    {
        internal FontListController(ITemplateModelContext workspaceContext)
            : base(workspaceContext, "Font list")
        {
        }

        public void SwitchToFontList(string fontListName)
        {
            SwitchTo(fontListName);
        }

        /// <summary>
        /// A font reference takes the font at its index in the current list; any other font
        /// template gives its own values. A font that can't be found gives an empty font.
        /// </summary>
        public IFontInstance GetFont(FontBaseTemplate webFontElement)
        {
            ArgumentValidation.Validate("webFontElement", webFontElement);

            FontBaseTemplate source = webFontElement;
            if (webFontElement is FontRefTemplate fontRef)
            {
                source = Current != null && fontRef.FontIndex >= 0 && fontRef.FontIndex < Current.Fonts.Count
                    ? Current.Fonts[fontRef.FontIndex]
                    : null;
            }

            var fontInstance = new FontInstance(null);
            if (source != null)
            {
                foreach (var propertyName in source.Properties.Keys.Where(fontInstance.HasProperty))
                    fontInstance.SetPropertyValue(propertyName, source.GetProperty<object>(propertyName));
            }
            return fontInstance;
        }

        protected override IEnumerable<FontList> GetItems(Project project) => project.FontLists;
        protected override string GetName(FontList item) => item.Name;
        protected override void UpdateRegistry(IFontRegistry registry) => registry.UpdateValue();
    }
}
