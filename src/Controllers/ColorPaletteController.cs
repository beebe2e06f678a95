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
}
