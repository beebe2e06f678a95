/*
 * Closes frames by name through a delegate supplied at construction. GetPrecondition returns null,
 * while Execute reads the frame name from the template, rejects a missing name and hands it to the
 * delegate.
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
    /// Represents a function that closes the frames with a specified name.
    /// </summary>
    internal class CloseFrameFunction : FunctionBase
    {
        private readonly CloseFramesByNameDelegate _closeFramesByNameDelegate;

        internal CloseFrameFunction(CloseFramesByNameDelegate closeFramesByNameDelegate)
        {
            _closeFramesByNameDelegate = closeFramesByNameDelegate;
        }

        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            // Returns no ExecutionPrecondition, unlike functions that demand a modus such as
            // InScreen.
            return null;
        }

        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            // The template must be a CloseFrameFunctionTemplate; validation and cast report
            // failures under the parameter name "function".
            var closeFrame = ArgumentValidation.ValidateAndCastToObject<CloseFrameFunctionTemplate>("function", function);
            var name = closeFrame.FrameName;

            // A null or empty FrameName throws InvalidOperationException naming the function, so
            // the delegate never receives an empty name.
            if (String.IsNullOrEmpty(name))
                throw new InvalidOperationException(String.Format("Function '{0}' does not define a frame name", function.Name));

            // Close specified frame
            _closeFramesByNameDelegate(name);
        }
    }
}
