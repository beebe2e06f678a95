#region Using Directives

using System;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents a function that opens a specified url inside a new context
    /// </summary>
    internal class OpenUrlInNewContextFunction : FunctionBase
    {
        private readonly IControllerEventSink _controllerEventSink;
        private readonly ISession _session;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenUrlInNewContextFunction"/> class.
        /// </summary>
        /// <param name="session">The HTTP session of the current session.</param>
        /// <param name="controllerEventSink">The event sink for controller-based events.</param>
        public OpenUrlInNewContextFunction(ISession session, IControllerEventSink controllerEventSink)
        {
            ArgumentValidation.Validate("session", session);
            ArgumentValidation.Validate("controllerEventSink", controllerEventSink);

            _session = session;
            _controllerEventSink = controllerEventSink;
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
            return new ExecutionPrecondition(ExecutionModus.InScreen);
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
            var openUrlFunction = ArgumentValidation.ValidateAndCastToObject<OpenUrlInNewContextFunctionTemplate>("function", function);
            // A null URL is silently skipped; an empty string is still forwarded.
            if (openUrlFunction.Url == null)
                return;

            // Client action-results (method is requested from client with id of the triggering event)
            if (executeFunctionResultValue == null || String.IsNullOrEmpty(elementId))
                _controllerEventSink.OpenUrlInNewContext(_session, openUrlFunction.Url);
            else
                executeFunctionResultValue.OpenUrlInNewContext.Insert(0, openUrlFunction.Url);
        }
    }
}
