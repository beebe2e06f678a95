/*
 * Keeps element properties whose colors point into a color palette in step with that palette.
 * Register records, per element instance and property name, the palette index, opacity and
 * automatic lighten or darken setting, and writes the resolved color at once. The public
 * UpdateValue with no arguments rewrites every recorded property from the controller's current
 * palette. A color reference without a palette index goes through Unregister instead, which writes
 * its fixed color and drops any earlier record for that property. Both paths pass colors through
 * GetAutomaticColor and write them as a ColorInstance.
 */
using System.Collections.Generic;
using System.Linq;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Utils;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Represents an object that registers and tracks color references tied to the color palette.
    /// </summary>
    internal class ColorPaletteRegistry : IColorPaletteRegistry
    {
        /// <summary>
        /// Stores a reference to a controller of color palette.
        /// </summary>
        private readonly IColorPaletteController _colorPaletteController;

        /// <summary>
        /// Stores a dictionary with registered properties that have color references.
        /// </summary>
        private readonly Dictionary<IInstance, Dictionary<string, System.Tuple<int, double, AutomaticColorTypes>>> _objectRegistrationDictionary;


        /// <summary>
        /// Initializes a new instance of the ColorPaletteRegistry class.
        /// </summary>
        internal ColorPaletteRegistry(IColorPaletteController colorPaletteController)
        {
            ArgumentValidation.Validate("colorPaletteController", colorPaletteController);

            _colorPaletteController = colorPaletteController;
            // The outer key is the element instance and the inner key the property name; the tuple
            // holds palette index, opacity and automatic color type, in that order.
            _objectRegistrationDictionary = new Dictionary<IInstance, Dictionary<string, System.Tuple<int, double, AutomaticColorTypes>>>();
        }


        /// <summary>
        /// Registers the color reference.
        /// </summary>
        public void Register(IInstance elementInstance, string propertyName, ColorRefTemplate colorRef)
        {
            ArgumentValidation.Validate("elementInstance", elementInstance);
            ArgumentValidation.ValidateString("propertyName", propertyName);
            ArgumentValidation.Validate("colorRef", colorRef);

            // A reference with no palette index has nothing to track, so it is written once as a
            // fixed color and any earlier palette registration for the same property is removed.
            if (!colorRef.PaletteIndex.HasValue)
            {
                Unregister(elementInstance, propertyName, colorRef);
                return;
            }

            // The inner dictionary is created the first time a property of this instance is
            // registered.
            if (!_objectRegistrationDictionary.ContainsKey(elementInstance))
            {
                _objectRegistrationDictionary.Add(elementInstance, new Dictionary<string, System.Tuple<int, double, AutomaticColorTypes>>());
            }

            var colorRefInfo = new System.Tuple<int, double, AutomaticColorTypes>(
                colorRef.PaletteIndex.Value, colorRef.Opacity, colorRef.AutomaticColor);

            // Registering the same property again replaces its stored tuple, so only the latest
            // palette index, opacity and automatic color are kept.
            if (!_objectRegistrationDictionary[elementInstance].ContainsKey(propertyName))
            {
                _objectRegistrationDictionary[elementInstance].Add(propertyName, colorRefInfo);
            }
            else
            {
                _objectRegistrationDictionary[elementInstance][propertyName] = colorRefInfo;
            }

            // The color is applied immediately, so the property is set before the next full
            // UpdateValue runs.
            UpdateValue(elementInstance, propertyName, colorRef.Opacity, colorRef.AutomaticColor, colorRef.PaletteIndex.Value);
        }

        /// <summary>
        /// Unregisters the color reference.
        /// </summary>
        private void Unregister(IInstance elementInstance, string propertyName, ColorRefTemplate colorRef)
        {
            ArgumentValidation.Validate("elementInstance", elementInstance);
            ArgumentValidation.ValidateString("propertyName", propertyName);
            ArgumentValidation.Validate("colorRef", colorRef);

            // Register reaches this method only when PaletteIndex is null, so this throw does not
            // occur on that path.
            if (colorRef.PaletteIndex != null)
            {
                throw new System.InvalidOperationException("Unregistering a color reference to a palette is not possible.");
            }

            var color = colorRef.Color;
            GetAutomaticColor(ref color, colorRef.AutomaticColor);
            var colorInstance = new ColorInstance(null)
            {
                Color = color,
                Opacity = colorRef.Opacity
            };

            // The emptiness check runs after the automatic adjustment; an empty result falls back
            // to opaque white and replaces the reference's opacity with 1.
            if (string.IsNullOrEmpty(colorInstance.Color))
            {
                colorInstance.Color = "#FFFFFF";
                colorInstance.Opacity = 1d;
            }

            elementInstance.SetPropertyValue<ColorInstance>(propertyName, colorInstance);

            // Removing the last property also removes the instance, so the outer dictionary holds
            // only instances with at least one palette-bound property.
            if (_objectRegistrationDictionary.ContainsKey(elementInstance) && _objectRegistrationDictionary[elementInstance].ContainsKey(propertyName))
            {
                _objectRegistrationDictionary[elementInstance].Remove(propertyName);

                if (_objectRegistrationDictionary[elementInstance].Count == 0)
                {
                    _objectRegistrationDictionary.Remove(elementInstance);
                }
            }
        }

        /// <summary>
        /// Updates the color values.
        /// </summary>
        public void UpdateValue()
        {
            // Both levels are copied with ToArray before looping, so changes to the dictionaries
            // during SetPropertyValue calls cannot break the enumeration. The tuple items are
            // reordered to match the private overload: Item2 is opacity, Item3 the automatic type
            // and Item1 the palette index.
            foreach (var objectRegistration in _objectRegistrationDictionary.ToArray())
            {
                foreach (var propertyRegistration in objectRegistration.Value.ToArray())
                {
                    UpdateValue(objectRegistration.Key, propertyRegistration.Key, propertyRegistration.Value.Item2,
                        propertyRegistration.Value.Item3, propertyRegistration.Value.Item1);
                }
            }
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        private void UpdateValue(IInstance propertyObject, string propertyName, double opacity, AutomaticColorTypes automaticColor, int paletteIndex)
        {
            ArgumentValidation.Validate("propertyObject", propertyObject);
            ArgumentValidation.ValidateString("propertyName", propertyName);

            // The color is looked up from the controller on every call, so a palette change shows
            // up on the next update.
            var colorString = _colorPaletteController.GetColor(paletteIndex);
            GetAutomaticColor(ref colorString, automaticColor);

            var colorInstance = new ColorInstance(null)
            {
                Color = colorString,
                Opacity = opacity
            };

            propertyObject.SetPropertyValue<ColorInstance>(propertyName, colorInstance);
        }

        /// <summary>
        /// Gets the automatic color.
        /// </summary>
        private void GetAutomaticColor(ref string colorString, AutomaticColorTypes automaticColorType)
        {
            // None leaves the color string unchanged; Lighten and Darken convert it through HSL
            // and write it back as an RGB hex string; any other type throws
            // NotImplementedException.
            if (automaticColorType == AutomaticColorTypes.None)
            {
                return;
            }

            var hslColor = new HslColor(colorString);

            if (automaticColorType == AutomaticColorTypes.Lighten)
            {
                hslColor.CalculateLighterColor();
            }
            else if (automaticColorType == AutomaticColorTypes.Darken)
            {
                hslColor.CalculateDarkerColor();
            }
            else
            {
                throw new System.NotImplementedException("Automatic color type not implemented");
            }

            colorString = hslColor.ToRgbHexString();
        }
    }
}
