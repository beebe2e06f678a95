/*
 * Declares a per-frame index of functions bound to elements, identified by FrameId. Functions are
 * registered with an element template and instance. They can be listed, checked by name, resolved
 * to their bound template by element id, and asked for a precondition.
 */
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries
{
    public interface IFunctionRegistry
    {
        /// <summary>
        /// Checks whether a function is registered.
        /// </summary>
        bool IsFunctionExisting(string functionName);

        bool TryGetBoundElementTemplate(string elementId, string functionName, out IElementTemplate elementTemplate);

        ExecutionPrecondition GetFunctionPrecondition(string frameId, string elementId, string functionName);

        void Register(string functionName, IElementTemplate template, IElementInstance instance);
        IEnumerable<string> RegisteredFunctions { get; }

        string FrameId { get; }
    }
}
