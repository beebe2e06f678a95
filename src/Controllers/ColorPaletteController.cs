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
    public delegate void SwitchToColorPaletteDelegate(string paletteName);

    /// <summary>
    /// Reacts to project load and unload, because the palettes come from the loaded project.
    /// </summary>
    public interface IColorPaletteController : IProjectController {
        void SwitchToColorPalette(string paletteName);
        /// <summary>
        /// The id is nullable, so a caller may ask for a colour with no palette entry set.
        /// </summary>
        string GetColor(int? colorPaletteId);
        /// <summary>
        /// Each registry remembers which element properties refer to palette colours so they can be
        /// redrawn on a switch.
        /// </summary>
        void AddRegistry(IColorPaletteRegistry registry);
        void RemoveRegistry(IColorPaletteRegistry registry);
    }

    /// <summary>
    /// Keeps the current colour palette of the loaded project and repaints every registry on a switch.
    /// </summary>
    internal class ColorPaletteController : IColorPaletteController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly List<IColorPaletteRegistry> _registrationList = new List<IColorPaletteRegistry>();
        private Project _project;
        private ColorPalette _currentColorPalette;

        internal ColorPaletteController(ITemplateModelContext workspaceContext)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);
        }

        public void SwitchToColorPalette(string paletteName)
        {
            ValidateProjectLoaded();
            var colorPalette = _project.ColorPalettes.FirstOrDefault(x => string.Compare(x.Name, paletteName, StringComparison.OrdinalIgnoreCase) == 0);
            if (colorPalette == null)
            {
                Logger.Error("Color palette '{0}' hasn't been found.", paletteName);
                return;
            }

            _currentColorPalette = colorPalette;
            foreach (var registry in _registrationList.ToArray())
                registry.UpdateValue();
        }

        public string GetColor(int? colorPaletteId)
        {
            if (_currentColorPalette == null || colorPaletteId == null || colorPaletteId < 0 || colorPaletteId >= _currentColorPalette.Colors.Count)
                return null;
            return _currentColorPalette.Colors[colorPaletteId.Value];
        }

        public void AddRegistry(IColorPaletteRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            _registrationList.Add(registry);
        }

        public void RemoveRegistry(IColorPaletteRegistry registry)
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
            _currentColorPalette = project.ColorPalettes.FirstOrDefault();
        }

        public void OnProjectUnloading()
        {
            ValidateProjectLoaded();
            _project = null;
            _currentColorPalette = null;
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
