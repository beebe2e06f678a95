/*
 * Declares how functions and scripts bound to screen elements are checked and run. Callers can ask
 * whether a function exists, get a precondition for a function or script addressed by frame id and
 * element id, and then execute it with an optional ExecuteFunctionResultValue. The start-URL
 * variant takes neither a frame id nor an element id. Function registries are added and removed
 * here, and the controller also follows project and API life cycles.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Registries;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// These three delegates match ExecuteFunction, ExecuteScript and GetScriptPrecondition
    /// parameter for parameter, including the optional result value.
    /// </summary>
    internal delegate void ExecuteFunctionDelegate(string frameId, string elementId, string functionName, ExecuteFunctionResultValue executeFunctionResultValue = null);
    internal delegate void ExecuteScriptDelegate(string frameId, string elementId, string scriptName, ExecuteFunctionResultValue executeFunctionResultValue = null);
    internal delegate ExecutionPrecondition GetScriptPreconditionDelegate(string frameId, string elementId, string scriptName);

    public interface IFunctionExecutionController : IProjectController, IApiController
    {
        bool IsFunctionExisting(string functionName);

        ExecutionPrecondition GetFunctionPrecondition(string frameId, string elementId, string functionName);
        ExecutionPrecondition GetScriptPrecondition(string frameId, string elementId, string scriptName);

        void ExecuteStartUrlFunction(string functionName, ExecuteFunctionResultValue executeFunctionResultValue = null);
        void ExecuteFunction(string frameId, string elementId, string functionName, ExecuteFunctionResultValue executeFunctionResultValue = null);
        void ExecuteScript(string frameId, string elementId, string scriptName, ExecuteFunctionResultValue executeFunctionResultValue = null);

        void AddRegistry(IFunctionRegistry functionRegistry);
        void RemoveRegistry(IFunctionRegistry functionRegistry);
    }
}
