/*
 * Everything an updater may touch during one update: the variable and its template, the element
 * template, and the instance's state and flags. It also covers writes to instance properties,
 * including summed position deltas and color or text registrations. SetValue returns whether the
 * stored value changed.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;

namespace Scada.WebEngine.WebLogic.Bindings
{
    public interface IUpdateArguments
    {
        ElementState ElementState { get; }
        ElementFlags ElementFlags { get; }
        bool SetValue(string propertyName, object value);
        bool TryGetValue<T>(string propertyName, out T value);
        void AddAndCacheDeltaValue(string bindingUpdaterId, string templateStartValuePropertyName, string instanceValuePropertyName, int deltaValue);
        IVariable Variable { get; }
        VariableTemplate VariableTemplate { get; }
        ElementTemplate ElementTemplate { get; }
        void RegisterColorProperty(string propertyName, ColorRefTemplate colorRef);
        void RegisterTextProperty(string propertyName);
    }
}
