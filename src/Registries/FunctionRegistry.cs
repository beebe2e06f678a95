/*
 * Records which element templates and instances invoke which named function within one frame, and
 * forwards existence and precondition queries to the function execution controller. Register fills
 * a two-level lookup by function name and element id, which TryGetBoundElementTemplate reads back.
 * RegisteredFunctions exposes the function names registered so far.
 */
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using System;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries
{
    internal class FunctionRegistry : IFunctionRegistry
    {
        private readonly IFunctionExecutionController _functionExecutionController;

        // key      - function name
        // key      - template element ID
        // value    - template element and instance that trigger the function
        private readonly Dictionary<string, Dictionary<string, Tuple<IElementTemplate, IElementInstance>>> _registrationDictionary;

        /// <summary>
        /// frameId is checked as a string and stored once in FrameId, which has no public setter.
        /// </summary>
        internal FunctionRegistry(IFunctionExecutionController functionExecutionController, string frameId)
        {
            ArgumentValidation.Validate(nameof(functionExecutionController), functionExecutionController);
            ArgumentValidation.ValidateString(nameof(frameId), frameId);
            _functionExecutionController = functionExecutionController;

            FrameId = frameId;
            
            _registrationDictionary = new Dictionary<string, Dictionary<string, Tuple<IElementTemplate, IElementInstance>>>();
        }

        public bool IsFunctionExisting(string functionName)
        {
            return _functionExecutionController.IsFunctionExisting(functionName);
        }

        /// <summary>
        /// Both ids are validated first. Returns false with a null template when the function was
        /// never registered or the element id is not bound to it.
        /// </summary>
        public bool TryGetBoundElementTemplate(string elementId, string functionName, out IElementTemplate elementTemplate)
        {
            ArgumentValidation.ValidateString(nameof(elementId), elementId);
            ArgumentValidation.ValidateString(nameof(functionName), functionName);

            if (_registrationDictionary.TryGetValue(functionName, out var registrationDictionary) &&
                registrationDictionary.TryGetValue(elementId, out var elementTemplateAndInstance))
            {
                elementTemplate = elementTemplateAndInstance.Item1;
                return true;
            }

            elementTemplate = null;
            return false;
        }

        /// <summary>
        /// Uses the frameId argument, not this registry's FrameId.
        /// </summary>
        public ExecutionPrecondition GetFunctionPrecondition(string frameId, string elementId, string functionName)
        {
            return _functionExecutionController.GetFunctionPrecondition(frameId, elementId, functionName);
        }

        /// <summary>
        /// One element can be bound to several functions; re-registering the same ElementId under
        /// one function replaces its template and instance.
        /// </summary>
        public void Register(string functionName, IElementTemplate template, IElementInstance instance)
        {
            ArgumentValidation.ValidateString(nameof(functionName), functionName);
            ArgumentValidation.Validate(nameof(template), template);
            ArgumentValidation.Validate(nameof(instance), instance);

            // Creates the inner dictionary on the first registration of each function name.
            if (!_registrationDictionary.ContainsKey(functionName))
            {
                _registrationDictionary.Add(functionName, new Dictionary<string, Tuple<IElementTemplate, IElementInstance>>());
            }

            _registrationDictionary[functionName][template.ElementId] =
                new Tuple<IElementTemplate, IElementInstance>(template, instance);
        }

        /// <summary>
        /// This is the dictionary's live key collection, so later registrations show up in it.
        /// </summary>
        public IEnumerable<string> RegisteredFunctions => _registrationDictionary.Keys;

        public string FrameId { get; private set; }
    }
}
