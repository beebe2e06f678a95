/*
 * Keeps element properties translated. Register translates a string property once and remembers
 * its original text. UpdateValue re-translates every remembered original, so the current language
 * can be reapplied without losing the source text.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.WebLogic.Controllers;
using System;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Registries
{
    internal class LanguageFileRegistry : ILanguageFileRegistry
    {
        private readonly ILanguageFileController _languageFileController;

        // key      - combination of json element and property name, key must be unique
        // value    - untranslated property value
        private readonly Dictionary<Tuple<IInstance, string>, string> _registrationDictionary;

        internal LanguageFileRegistry(ILanguageFileController languageFileController)
        {
            ArgumentValidation.Validate(nameof(languageFileController), languageFileController);
            
            _languageFileController = languageFileController;
            _registrationDictionary = new Dictionary<Tuple<IInstance, string>, string>();
        }

        /// <summary>
        /// Does nothing when the property can't be read as a string. The original is copied before
        /// TryTranslate rewrites untranslatedValue through ref. Any earlier entry for the same
        /// element and property is removed first, so a failed translation leaves no entry and a
        /// successful one adds no duplicate key. On failure the property keeps its value.
        /// </summary>
        public void Register(IInstance jsonElement, string propertyName)
        {
            ArgumentValidation.Validate(nameof(jsonElement), jsonElement);
            ArgumentValidation.ValidateString(nameof(propertyName), propertyName);

            if (jsonElement.TryGetPropertyWithType(propertyName, out string untranslatedValue))
            {
                string storedUntranslatedValue = untranslatedValue;
                Tuple<IInstance, string> key = new Tuple<IInstance, string>(jsonElement, propertyName);
                if (_registrationDictionary.ContainsKey(key))
                {
                    _registrationDictionary.Remove(key);
                }

                if (_languageFileController.TryTranslate(ref untranslatedValue))
                {
                    _registrationDictionary.Add(key, storedUntranslatedValue);
                    jsonElement.SetPropertyValue(propertyName, untranslatedValue);
                }
            }
        }

        /// <summary>
        /// Translates from the stored originals, not the current property text, so repeated updates
        /// never translate a translation; a property whose translation fails keeps its current
        /// value.
        /// </summary>
        public void UpdateValue()
        {
            foreach (var kvp in _registrationDictionary)
            {
                string untranslatedValue = kvp.Value;
                if (_languageFileController.TryTranslate(ref untranslatedValue))
                {
                    kvp.Key.Item1.SetPropertyValue(kvp.Key.Item2, untranslatedValue);
                }
            }
        }
    }
}
