/*
 * Declares a per-frame index of variable bindings, identified by FrameId. Each registration ties a
 * variable name to a binding updater, an element template and an instance. The registry then
 * receives element state and flag updates and new variable values, lists its variables, and
 * resolves the templates bound to an element.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Bindings;
using System;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries
{
    public interface IVariableRegistry
    {
        IEnumerable<string> RegisteredVariables { get; }
        void Register(string variableName, IBindingUpdater bindingUpdater, ElementTemplate element, IElementInstance elementInstance);
        void UpdateState(ElementState elementState, ElementFlags elementFlags);
        void UpdateValue(IVariable variable, VariableTemplate variableElement);
        Tuple<string, ElementTemplate> GetPrimaryBindingElementInfo(string elementId);
        bool TryGetBoundElementTemplate(string elementId, string variableName, out IElementTemplate elementTemplate);
        string FrameId { get; }
    }
}
