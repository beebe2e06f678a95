/*
 * Switches the font list and the language file through two delegates supplied at construction.
 * Each switch is driven by its own template property, and either one may be skipped independently.
 */
#region Using Directives

using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Registries;
using System;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents a function that switches the current language file/ font-list.
    /// </summary>
    internal class LanguageSwitchFunction : FunctionBase
    {
        private readonly SwitchToFontListDelegate _switchToFontListDelegate;
        private readonly SwitchToLanguageFileDelegate _switchToLanguageFileDelegate;

        /// <summary>
        /// The language-file delegate comes first and the font-list delegate second, which is the
        /// reverse of the field order, so keep callers matched to the parameters.
        /// </summary>
        internal LanguageSwitchFunction(SwitchToLanguageFileDelegate switchToLanguageFileDelegate, SwitchToFontListDelegate switchToFontListDelegate)
        {
            _switchToLanguageFileDelegate = switchToLanguageFileDelegate;
            _switchToFontListDelegate = switchToFontListDelegate;
        }

        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            // No ExecutionPrecondition is returned for language switching.
            return null;
        }

        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            // The font list is switched before the language file. Each step runs only when its
            // property is non-empty, so a template with both FontList and FileName empty does
            // nothing and a template with only FileName set changes just the language.
            var languageSwitch = ArgumentValidation.ValidateAndCastToObject<SwitchLanguageFunctionTemplate>("function", function);

            // Switch fontlist
            if (!String.IsNullOrEmpty(languageSwitch.FontList))
                _switchToFontListDelegate(languageSwitch.FontList);

            // Switch language file
            if (!String.IsNullOrEmpty(languageSwitch.FileName))
                _switchToLanguageFileDelegate(languageSwitch.FileName);
        }
    }
}
