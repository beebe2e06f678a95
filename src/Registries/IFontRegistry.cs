/*
 * Records element properties with their font template. FontListController's UpdateRegistry calls
 * UpdateValue here.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Registries {
    public interface IFontRegistry {
        void Register(FontBaseTemplate webFontElement, Instance elementInstance, string propertyName);
        void UpdateValue();
    }
}
