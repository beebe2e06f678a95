#region Using Directives

using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using Scada.WebEngine.WebLogic.Registries;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents a function that executes a logout.
    /// </summary>
    internal class LogoutFunction : FunctionBase
    {
        /// <summary>
        /// Holds the controller's log-out delegate; this function adds no state of its own.
        /// </summary>
        private readonly LogOutDelegate _logOutDelegate;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogoutFunction"/> class.
        /// </summary>
        /// <param name="logOutDelegate">The delegate to the log out function of the controller.</param>
        internal LogoutFunction(LogOutDelegate logOutDelegate)
        {
            _logOutDelegate = logOutDelegate;
        }

        /// <summary>
        /// Logging out needs no precondition and ignores all arguments.
        /// </summary>
        internal override ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function)
        {
            return null;
        }

        /// <summary>
        /// Executes the segment-relevant part of the function.
        /// </summary>
        /// <param name="frameId">The frame id.</param>
        /// <param name="elementId">The id of the element the function belongs to.</param>
        /// <param name="function">The function template.</param>
        /// <param name="executeFunctionResultValue">The execute-function result value to fill</param>
        internal override void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue)
        {
            // Logs off the user
            _logOutDelegate();
        }
    }
}
