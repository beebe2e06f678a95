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
    /// Represents a function that executes a script in online mode.
    /// </summary>
    internal class ScriptExecuteOnlineFunction : FunctionBase
    {
        private readonly ExecuteScriptDelegate _executeDelegate;
        private readonly GetScriptPreconditionDelegate _getScriptPreconditionDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptExecuteOnlineFunction"/> class.
        /// </summary>
        /// <param name="executeScriptDelegate">The execute script delegate.</param>
        /// <param name="getScriptPreconditionDelegate">The get script precondition delegate.</param>
        internal ScriptExecuteOnlineFunction(ExecuteScriptDelegate executeScriptDelegate, GetScriptPreconditionDelegate getScriptPreconditionDelegate)
        {
            _executeDelegate = executeScriptDelegate;
            _getScriptPreconditionDelegate = getScriptPreconditionDelegate;
        }

        /// <summary>
        /// Gets the precondition for the execution of the function.
        /// </summary>
        /// <param name="frameId">The id of the frame of the function.</param>
        /// <param name="elementId">The id of the element the function belongs to.</param>
        /// <param name="function">The function template of which to retrieve the precondition.</param>
        /// <returns>The necessary precondition for the execution of the function.</returns>
        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            var preconditionScriptId = function.GetProperty("Script", (string) null);

            // Determine the execution modus
            return _getScriptPreconditionDelegate(frameId, elementId, preconditionScriptId);
        }

        /// <summary>
        /// Executes the segment-relevant part of the function.
        /// </summary>
        /// <param name="frameId">The id of the frame of the function.</param>
        /// <param name="elementId">The id of the element the function belongs to.</param>
        /// <param name="function">The function template.</param>
        /// <param name="executeFunctionResultValue">The execute-function result value to fill</param>
        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            // The same "Script" property is read again here, so precondition and execution refer
            // to the same script id.
            var segmentScriptId = function.GetProperty("Script", (string)null);

            // The result value is passed through so the script can add client actions to it.
            _executeDelegate(frameId, elementId, segmentScriptId, executeFunctionResultValue);
        }
    }
}
