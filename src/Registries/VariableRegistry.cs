#region Using Directives

using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Represents a registry for registering variable-bindings for variable updates.
    /// </summary>
    internal class VariableRegistry : IVariableRegistry
    {
        private readonly IColorPaletteRegistry _colorPaletteRegistry;
        private readonly ILanguageFileRegistry _languageFileRegistry;
        /// <summary>
        /// Each variable name maps to the element instances it drives, and each instance to its
        /// updaters; one instance can appear under several variable names.
        /// </summary>
        private readonly Dictionary<string, Dictionary<IElementInstance, List<IBindingUpdater>>> _registrationDictionary;
        /// <summary>
        /// Keyed by element id, not instance: all instances of one template element share the same
        /// template, update cache and binding list.
        /// </summary>
        private readonly Dictionary<string, Tuple<ElementTemplate, IUpdateCache, List<Tuple<string, IBindingUpdater>>>> _elementMappingDictionary;

        internal VariableRegistry(IColorPaletteRegistry colorPaletteRegistry, ILanguageFileRegistry languageFileRegistry, string frameId)
        {
            ArgumentValidation.Validate("colorPaletteRegistry", colorPaletteRegistry);
            ArgumentValidation.Validate("languageFileRegistry", languageFileRegistry);
            ArgumentValidation.ValidateString("frameId", frameId);

            _colorPaletteRegistry = colorPaletteRegistry;
            _languageFileRegistry = languageFileRegistry;
            this.FrameId = frameId;
            _registrationDictionary = new Dictionary<string, Dictionary<IElementInstance, List<IBindingUpdater>>>();
            _elementMappingDictionary = new Dictionary<string, Tuple<ElementTemplate, IUpdateCache, List<Tuple<string, IBindingUpdater>>>>();
        }

        /// <value>
        /// Returns the names of the registered variables.
        /// </value>
        public IEnumerable<string> RegisteredVariables
        {
            get { return _registrationDictionary.Keys; }
        }

        /// <value>
        /// Returns the frame id.
        /// </value>
        public string FrameId { get; private set; }

        /// <summary>
        /// Registers a variable-binding for a variable with the specified name.
        /// </summary>
        /// <param name="variableName">The name of the variable to bind the element to.</param>
        /// <param name="bindingUpdater">The binding updater to bind.</param>
        /// <param name="element">The element that defines the binding.</param>
        /// <param name="elementInstance">The element instance to be updated by the binding-updater.</param>
        /// <exception cref="ArgumentNullException">the specified name of the variable, the specified binding-updater, the specified element or the specified element-instance are null.</exception>
        /// <exception cref="Scada.Common.ArgumentInvalidException">The specified variable name is too short.</exception>
        public void Register(string variableName, IBindingUpdater bindingUpdater, ElementTemplate element, IElementInstance elementInstance)
        {
            ArgumentValidation.ValidateString("variableName", variableName);
            ArgumentValidation.Validate("bindingUpdater", bindingUpdater);
            ArgumentValidation.Validate("element", element);
            ArgumentValidation.Validate("elementInstance", elementInstance);

            // Registration is additive; registering the same updater twice for one variable and
            // instance adds it twice, so it then runs twice per update.
            if (!_registrationDictionary.ContainsKey(variableName))
                _registrationDictionary.Add(variableName, new Dictionary<IElementInstance, List<IBindingUpdater>>());

            // The first registration for an element id fixes its template and creates its single
            // update cache; later registrations with the same id and a different template object
            // keep the first one.
            if (!_elementMappingDictionary.ContainsKey(element.ElementId))
                _elementMappingDictionary.Add(element.ElementId, new Tuple<ElementTemplate, IUpdateCache, List<Tuple<string, IBindingUpdater>>>(element, new UpdateCache(), new List<Tuple<string, IBindingUpdater>>()));

            if (!_registrationDictionary[variableName].ContainsKey(elementInstance))
                _registrationDictionary[variableName].Add(elementInstance, new List<IBindingUpdater>());

            // An instance becomes available as soon as it has at least one binding, whatever state
            // it had before.
            elementInstance.State = ElementState.Available;
            _registrationDictionary[variableName][elementInstance].Add(bindingUpdater);
            // This list keeps registration order and is what primary-binding and bound-template
            // lookups search.
            _elementMappingDictionary[element.ElementId].Item3.Add(new Tuple<string, IBindingUpdater>(variableName, bindingUpdater));
        }

        /// <summary>
        /// Updates the state of the specified element state on all element-instances.
        /// </summary>
        /// <param name="elementState">The new state.</param>
        /// <param name="elementFlags">The new element-flags.</param>
        public void UpdateState(ElementState elementState, ElementFlags elementFlags)
        {
            // iterate all registered elements
            foreach (var variableDictionaryEntry in _registrationDictionary)
            {
                foreach (var elementDictionaryEntry in variableDictionaryEntry.Value)
                {
                    elementDictionaryEntry.Key.State = elementState;
                    elementDictionaryEntry.Key.Flags = elementFlags;
                }
            }
        }

        /// <summary>
        /// Updates and renders the value of a specified variable based on its variable.
        /// </summary>
        /// <param name="variable">The variable on which the registry should execute update-operations.</param>
        /// <param name="variableElement">The variable template element providing the display information.</param>
        /// <exception cref="ArgumentNullException">The specified variable or the variable template element was null.</exception>
        /// <exception cref="HtmlRenderException">Handling or rendering of the variable with its variable failed.</exception>
        public void UpdateValue(IVariable variable, VariableTemplate variableElement)
        {
            ArgumentValidation.Validate("variable", variable);
            ArgumentValidation.Validate("variableElement", variableElement);

            // Values for variables that no element on this frame binds to are ignored rather than
            // treated as errors.
            if (!_registrationDictionary.ContainsKey(variable.Name))
                return;

            foreach (var variableRegistration in _registrationDictionary[variable.Name])
            {
                // The lookup by ElementId relies on Register having added the element mapping for
                // every registered instance; an instance whose ElementId differs from the
                // template's ElementId would throw KeyNotFoundException here.
                var updateCache = _elementMappingDictionary[variableRegistration.Key.ElementId].Item2;
                var element = _elementMappingDictionary[variableRegistration.Key.ElementId].Item1;
                var parameters = new UpdateArguments(_colorPaletteRegistry, _languageFileRegistry, variable, variableElement, element, variableRegistration.Key, updateCache);
                // process the update with each updater in an order based on their execution order (priority) parameter
                foreach (var bindingUpdater in variableRegistration.Value.OrderBy(x => x.ExecutionOrder))
                    bindingUpdater.UpdateValue(parameters);
            }
        }

        /// <summary>
        /// Returns the variable name and element of the primary binding for the specified element.
        /// </summary>
        /// <param name="elementId">The element id of the element to retrieve the binding-element.</param>
        /// <returns>The variable name and element of the primary binding for the specified element.</returns>
        /// <exception cref="Scada.Common.ArgumentInvalidException">The specified element-id is too short.</exception>
        /// <exception cref="ArgumentNullException">The specified element-id is null.</exception>
        /// <exception cref="ElementBindingInfoException">The specified element-id does not exist or the referenced element does not define a primary binding.</exception>
        public Tuple<string, ElementTemplate> GetPrimaryBindingElementInfo(string elementId)
        {
            ArgumentValidation.ValidateString("elementId", elementId);

            if (!_elementMappingDictionary.ContainsKey(elementId))
                throw new ElementBindingInfoException(string.Format("Element ID '{0}' does not exist.", elementId));

            // SingleOrDefault throws InvalidOperationException, not ElementBindingInfoException,
            // when an element has more than one primary binding.
            var primaryBinding = _elementMappingDictionary[elementId].Item3.SingleOrDefault(x => x.Item2.IsPrimaryBinding);
            if (primaryBinding == null)
                throw new ElementBindingInfoException(string.Format("Element '{0}' does not define a primary variable binding.", elementId));

            return new Tuple<string, ElementTemplate>(primaryBinding.Item1, _elementMappingDictionary[elementId].Item1);
        }

        /// <summary>
        /// Gets the binding-Element belonging to the specified variable name and element id.
        /// </summary>
        /// <param name="elementId">The element id to get the binding-element.</param>
        /// <param name="variableName">The variable name to get the binding-element.</param>
        /// <param name="elementTemplate">The element template of the element.</param>
        /// <returns>True if the element-template is found; otherwise, false.</returns>
        public bool TryGetBoundElementTemplate(string elementId, string variableName, out IElementTemplate elementTemplate)
        {
            ArgumentValidation.ValidateString("elementId", elementId);
            ArgumentValidation.ValidateString("variableName", variableName);

            Tuple<ElementTemplate, IUpdateCache, List<Tuple<string, IBindingUpdater>>> element;
            if (!_elementMappingDictionary.TryGetValue(elementId, out element))
            {
                elementTemplate = null;
                return false;
            }

            // The variable name match is culture-invariant and case-sensitive, so "Tank1" does not
            // match "tank1".
            if (element.Item3.FirstOrDefault(x => string.Compare(x.Item1, variableName, StringComparison.InvariantCulture) == 0) == null)
            {
                elementTemplate = null;
                return false;
            }

            elementTemplate = element.Item1;
            return true;
        }
    }
}
