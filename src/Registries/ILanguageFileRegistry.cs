/*
 * Records instance properties by name. LanguageFileController's UpdateRegistry calls UpdateValue
 * here.
 */
using Scada.WebEngine.Data.InstanceModel;

namespace Scada.WebEngine.WebLogic.Registries {
    public interface ILanguageFileRegistry {
        void Register(IInstance jsonElement, string propertyName);
        void UpdateValue();
    }
}
