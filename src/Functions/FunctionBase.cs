#region Using Directives

using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.TemplateModel;

#endregion

namespace Scada.WebEngine.WebLogic.Functions
{
    /// <summary>
    /// Represents the base for a segment function.
    /// </summary>
    public abstract class FunctionBase
    {
        /// <summary>
        /// Gets the precondition for the execution of the function.
        /// </summary>
        /// <param name="frameId">The id of the frame of the function.</param>
        /// <param name="elementId">The id of the element the function belongs to.</param>
        /// <param name="function">The function template of which to retrieve the precondition.</param>
        /// <returns>The necessary precondition for the execution of the function.</returns>
        internal abstract ExecutionPrecondition GetPrecondition(string frameId, string elementId, FunctionTemplate function);

        /// <summary>
        /// Executes the segment-relevant part of the function.
        /// </summary>
        /// <param name="frameId">The id of the frame of the function.</param>
        /// <param name="elementId">The id of the element the function belongs to.</param>
        /// <param name="function">The function template.</param>
        /// <param name="executeFunctionResultValue">The execute-function result value to fill</param>
        internal abstract void Execute(string frameId, string elementId, FunctionTemplate function, ExecuteFunctionResultValue executeFunctionResultValue);
    }
}
