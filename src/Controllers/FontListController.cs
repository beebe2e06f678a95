using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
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
    internal class FontListController : IFontListController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly List<IFontRegistry> _registrationList = new List<IFontRegistry>();
        private Project _project;
        private FontList _currentFontList;

        internal FontListController(ITemplateModelContext workspaceContext)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);
        }

        public void SwitchToFontList(string fontListName)
        {
            ValidateProjectLoaded();
            var fontList = _project.FontLists.FirstOrDefault(x => string.Compare(x.Name, fontListName, StringComparison.OrdinalIgnoreCase) == 0);
            if (fontList == null)
            {
                Logger.Error("Font list '{0}' hasn't been found.", fontListName);
                return;
            }

            _currentFontList = fontList;
            foreach (var registry in _registrationList.ToArray())
                registry.UpdateValue();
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
                source = _currentFontList != null && fontRef.FontIndex >= 0 && fontRef.FontIndex < _currentFontList.Fonts.Count
                    ? _currentFontList.Fonts[fontRef.FontIndex]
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

        public void AddRegistry(IFontRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Add(registry);
        }

        public void RemoveRegistry(IFontRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Remove(registry);
        }

        public void OnProjectLoaded(Project project)
        {
            ArgumentValidation.Validate("project", project);
            if (_project != null)
                throw new NotUnloadedException();

            _project = project;
            _currentFontList = project.FontLists.FirstOrDefault();
        }

        public void OnProjectUnloading()
        {
            ValidateProjectLoaded();
            _project = null;
            _currentFontList = null;
            _registrationList.Clear();
        }

        public void OnProjectUnloaded() { }

        private void ValidateProjectLoaded()
        {
            if (_project == null)
                throw new ProjectNotLoadedException();
        }
    }
}
