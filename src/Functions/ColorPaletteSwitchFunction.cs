/*
 * Switches the active color palette by passing the palette name from the template to a delegate
 * supplied at construction. Nothing else is read or checked.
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
    /// Represents a function that switches the current color palette.
    /// </summary>
    internal class ColorPaletteSwitchFunction : FunctionBase
    {
        private readonly SwitchToColorPaletteDelegate _switchToColorPaletteDelegate;

        internal ColorPaletteSwitchFunction(SwitchToColorPaletteDelegate switchToColorPaletteDelegate)
        {
            _switchToColorPaletteDelegate = switchToColorPaletteDelegate;
        }

        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            // No ExecutionPrecondition is returned for palette switching.
            return null;
        }

        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            // The template must be a SwitchColorPaletteFunctionTemplate. PaletteName is forwarded
            // exactly as stored, with no null or empty check, so the delegate decides what an
            // empty name means.
            var colorPaletteSwitch = ArgumentValidation.ValidateAndCastToObject<SwitchColorPaletteFunctionTemplate>("function", function);

            // Switch color palette
            _switchToColorPaletteDelegate(colorPaletteSwitch.PaletteName);
        }
    }
}
