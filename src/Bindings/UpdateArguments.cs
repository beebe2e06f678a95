/*
 * Ties one update to one element instance. Property reads and writes go to the instance, position
 * deltas go through the update cache, and color and text registrations are forwarded with the
 * instance to the palette and language registries. The variable, its template and the element
 * template are fixed at construction.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;
using System;

namespace Scada.WebEngine.WebLogic.Bindings
{
    internal class UpdateArguments : IUpdateArguments
    {
        private readonly IColorPaletteRegistry _colorPaletteRegistry;
        private readonly ILanguageFileRegistry _languageFileRegistry;
        private readonly IElementInstance _elementInstance;
        private readonly IUpdateCache _updateCache;

        internal UpdateArguments(IColorPaletteRegistry colorPaletteRegistry, ILanguageFileRegistry languageFileRegistry, IVariable variable, VariableTemplate variableTemplate, ElementTemplate elementTemplate, IElementInstance elementInstance, IUpdateCache updateCache)
        {
            Variable = variable;
            VariableTemplate = variableTemplate;
            ElementTemplate = elementTemplate;
            _colorPaletteRegistry = colorPaletteRegistry;
            _languageFileRegistry = languageFileRegistry;
            _elementInstance = elementInstance;
            _updateCache = updateCache;
        }

        public ElementState ElementState
        {
            // State and flags are read from the instance on each access, not copied at
            // construction.
            get { return _elementInstance.State; }
        }

        public ElementFlags ElementFlags
        {
            get { return _elementInstance.Flags; }
        }

        /// <summary>
        /// Writes only when the stored value differs according to object.Equals, and returns
        /// whether it wrote. A boxed int 5 and a double 5.0 are not equal, so a change of type
        /// counts as a change.
        /// </summary>
        public bool SetValue(string propertyName, object value)
        {
            ArgumentValidation.ValidateString("propertyName", propertyName);

            if (!object.Equals(_elementInstance.GetProperty<object>(propertyName, null), value))
            {
                _elementInstance.SetPropertyValue(propertyName, value);
                return true;
            }

            return false;
        }

        public bool TryGetValue<T>(string propertyName, out T value)
        {
            ArgumentValidation.ValidateString("propertyName", propertyName);
            return _elementInstance.TryGetPropertyWithType(propertyName, out value);
        }

        /// <summary>
        /// The delta is cached before summing, so the sum includes it. With StartX 100, a pixel
        /// delta of 30 and a percentage delta of 10, X becomes 140. Running the same updater again
        /// replaces its own delta rather than adding to it.
        /// </summary>
        public void AddAndCacheDeltaValue(string bindingUpdaterId, string templateStartValuePropertyName, string instanceValuePropertyName, int deltaValue)
        {
            _updateCache.SetValue(bindingUpdaterId, instanceValuePropertyName, deltaValue);
            int templateStartValue = ElementTemplate.GetProperty<int>(templateStartValuePropertyName);
            int valueSum = _updateCache.GetSumOfValue(instanceValuePropertyName);
            this.SetValue(instanceValuePropertyName, templateStartValue + valueSum);
        }


        public IVariable Variable
        {
            get;
            private set;
        }

        public VariableTemplate VariableTemplate
        {
            get;
            private set;
        }

        public ElementTemplate ElementTemplate
        {
            get;
            private set;
        }

        public void RegisterColorProperty(string propertyName, ColorRefTemplate colorRef)
        {
            ArgumentValidation.ValidateString("propertyName", propertyName);
            ArgumentValidation.Validate("colorRef", colorRef);
            _colorPaletteRegistry.Register(_elementInstance, propertyName, colorRef);
        }

        public void RegisterTextProperty(string propertyName)
        {
            ArgumentValidation.ValidateString("propertyName", propertyName);
            _languageFileRegistry.Register(_elementInstance, propertyName);
        }
    }
}
