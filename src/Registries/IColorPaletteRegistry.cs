/*
 * Records element properties bound to a colour reference. ColorPaletteController's UpdateRegistry
 * calls UpdateValue here.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Registries
{
    public interface IColorPaletteRegistry
    {
        void Register(IInstance elementInstance, string propertyName, ColorRefTemplate colorRef);

        void UpdateValue();
    }
}
