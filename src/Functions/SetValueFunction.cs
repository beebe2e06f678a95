/*
 * Writes a numeric or textual value to a variable through a delegate required at construction.
 * Execute reads the SetValues settings from the template, and a read-only or offline system only
 * logs an error, so the caller sees no failure.
 */
#region Using Directives

using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Registries;
using NLog;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents a function that sets a numeric or textual value.
    /// </summary>
    internal class SetValueFunction : FunctionBase
    {
        /// <summary>
        /// One static logger is shared by all instances and is used only for the two swallowed
        /// failures below.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly UpdateValueExplicitDelegate _updateValueExplicitDelegate;

        public SetValueFunction(UpdateValueExplicitDelegate updateValueExplicitDelegate)
        {
            ArgumentValidation.Validate("updateValueExplicitDelegate", updateValueExplicitDelegate);

            _updateValueExplicitDelegate = updateValueExplicitDelegate;
        }

        /// <summary>
        /// No ExecutionPrecondition is returned for setting values.
        /// </summary>
        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            return null;
        }

        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            var setValueFunction = ArgumentValidation.ValidateAndCastToObject<SetValueFunctionTemplate>("function", function);

            var setValue = setValueFunction.SetValues;
            // With no SetValues on the template, nothing is written and nothing is logged.
            if (setValue != null)
            {
                // SystemReadOnlyException and ApiNotLoadedException are caught and logged with the
                // function name. Any other exception from the delegate propagates to the caller.
                try
                {
                    // NumValue and StrValue are both passed along with the frame and element ids,
                    // and the delegate chooses which value applies to the variable.
                    _updateValueExplicitDelegate(frameId, elementId, setValue.Variable, setValue.NumValue, setValue.StrValue);
                }
                catch (SystemReadOnlyException ex)
                {
                    Logger.Error(ex, "Function '{0}' is not executed. The system is read-only.", setValueFunction.Name);
                }
                catch (ApiNotLoadedException ex)
                {
                    Logger.Error(ex, "Function '{0}' is not executed. The system is offline.", setValueFunction.Name);
                }
            }
        }
    }
}
