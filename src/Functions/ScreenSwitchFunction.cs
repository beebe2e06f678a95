/*
 * Switches to a screen described by the template's ScreenSwitch settings. The picture, the screen
 * filter and a substitution parameter are passed to a delegate that is required at construction.
 */
#region Using Directives

using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Registries;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents a function that switches to a defined screen.
    /// </summary>
    internal class ScreenSwitchFunction : FunctionBase
    {
        private readonly SwitchScreenDelegate _switchDelegate;

        public ScreenSwitchFunction(SwitchScreenDelegate switchScreenDelegate)
        {
            // The delegate is validated here because Execute calls it without a further check.
            ArgumentValidation.Validate("switchScreenDelegate", switchScreenDelegate);

            _switchDelegate = switchScreenDelegate;
        }

        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            // No ExecutionPrecondition is returned for screen switching.
            return null;
        }

        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            var screenFunction = ArgumentValidation.ValidateAndCastToObject<SwitchScreenFunctionTemplate>("function", function);

            var screenSwitch = screenFunction.ScreenSwitch;
            // A template without ScreenSwitch settings makes Execute return silently, with no
            // switch and no error.
            if (screenSwitch != null)
            {
                // Bundles case sensitivity with the variable and function substitution sources for
                // the delegate to apply.
                var substParam = new SubstitutionParameter(screenSwitch.CaseSensitive, screenSwitch.SubstiVarSources, screenSwitch.SubstiFktSources);
                _switchDelegate(screenSwitch.Picture, screenSwitch.ScreenFilter, substParam);
            }
        }
    }
}
