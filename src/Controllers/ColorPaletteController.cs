/*
 * Tracks the colour palette that is current for the loaded project and resolves colour indexes
 * against it. SwitchTo and Current are inherited from the generic base class, and the three
 * overrides at the end supply the project's palettes, a palette's name and the refresh call made
 * on each registry.
 */
using System.Collections.Generic;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Delegate with the same signature as SwitchToColorPalette.
    /// </summary>
    public delegate void SwitchToColorPaletteDelegate(string paletteName);

    public interface IColorPaletteController : IProjectController {
        void SwitchToColorPalette(string paletteName);
        string GetColor(int? colorPaletteId);
        void AddRegistry(IColorPaletteRegistry registry);
        void RemoveRegistry(IColorPaletteRegistry registry);
    }

    /// <summary>
    /// Keeps the current colour palette of the loaded project and repaints every registry on a switch.
    /// </summary>
    internal class ColorPaletteController : ProjectItemSwitchController<ColorPalette, IColorPaletteRegistry>, IColorPaletteController
    {
        internal ColorPaletteController(ITemplateModelContext workspaceContext)
            : base(workspaceContext, "Color palette")
        {
        }

        public void SwitchToColorPalette(string paletteName)
        {
            SwitchTo(paletteName);
        }

        /// <summary>
        /// Returns null when no palette is current, the id is null, or the id lies outside 0 to
        /// Count - 1. For example, with 8 colours, id 8 gives null and id 7 gives the last colour.
        /// </summary>
        public string GetColor(int? colorPaletteId)
        {
            if (Current == null || colorPaletteId == null || colorPaletteId < 0 || colorPaletteId >= Current.Colors.Count)
                return null;
            return Current.Colors[colorPaletteId.Value];
        }

        /// <summary>
        /// Palettes are matched by their Name, and a registry is refreshed through its UpdateValue.
        /// </summary>
        protected override IEnumerable<ColorPalette> GetItems(Project project) => project.ColorPalettes;
        protected override string GetName(ColorPalette item) => item.Name;
        protected override void UpdateRegistry(IColorPaletteRegistry registry) => registry.UpdateValue();
    }
}
