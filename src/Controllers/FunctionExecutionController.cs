/*
 * Resolves named functions and semicolon-separated scripts against the loaded project, checks the
 * caller's password level against the element bound in a frame's registry, and hands execution or
 * precondition queries to the FunctionBase handler registered for the function's template type.
 * The project and runtime application arrive through the OnProjectLoaded and OnApiLoaded
 * callbacks. The project must be set before any lookup runs, because every lookup reads its
 * function and script lists. Frame registries supply the bound element whose "PasswordLevel"
 * property gates access. The last system state reported through OnSystemStatusChanged decides
 * whether the runtime's level check or the level-zero rule applies.
 */
using NLog;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Functions;
using Scada.WebEngine.WebLogic.Registries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.WebEngine.WebLogic.Controllers
{
    internal class FunctionExecutionController : IFunctionExecutionController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps each template type to the one handler that serves it. TryFindFunctionByName reports
        /// a function as absent when its TypeID has no entry here, so the indexer lookups in
        /// GetFunctionPrecondition and ExecuteFunction only run for types that are present.
        /// </summary>
        private readonly Dictionary<FunctionTemplateTypes, FunctionBase> _functionTypeDictionary;
        /// <summary>
        /// Frame registries that TryFindBoundElement searches by frame id. OnProjectUnloading
        /// clears the list, so frames must register again after a new project loads.
        /// </summary>
        private readonly List<IFunctionRegistry> _registrationList;
        private readonly ITemplateModelContext _workspaceContext;

        private IRuntimeApplication _application;
        /// <summary>
        /// Holds default(SystemState) until the first OnSystemStatusChanged call. CheckUserLevel
        /// compares it only against SystemState.Authenticated.
        /// </summary>
        private SystemState _currentSystemState;
        private Project _project;

        internal FunctionExecutionController(ITemplateModelContext workspaceContext)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);

            _workspaceContext = workspaceContext;
            _functionTypeDictionary = new Dictionary<FunctionTemplateTypes, FunctionBase>();
            _registrationList = new List<IFunctionRegistry>();
        }

        public bool IsFunctionExisting(string functionName)
        {
            // Returns true only when a project function matches the name case-insensitively and
            // its type has a handler, so a function of an unsupported type counts as absent. This
            // reads _project without ValidateProjectLoaded, so the project must already be loaded.
            return TryFindFunctionByName(functionName, out _);
        }

        /// <inheritdoc />
        public ExecutionPrecondition GetFunctionPrecondition(string frameId, string elementId, string functionName)
        {
            ArgumentValidation.ValidateString("frameId", frameId);
            ArgumentValidation.ValidateString("elementId", elementId);
            ArgumentValidation.ValidateString("functionName", functionName);

            ValidateProjectLoaded();
            Logger.Debug("Executing function '{0}'", functionName);

            FunctionTemplate templateFunction;

            // Unknown or unsupported functions return null here.
            if (!TryFindFunctionByName(functionName, out templateFunction))
            {
                return null;
            }

            // check user level
            if (!CheckUserLevel(frameId, elementId, functionName))
            {
                return null;
            }

            return _functionTypeDictionary[templateFunction.TypeID].GetPrecondition(frameId, elementId, templateFunction);
        }

        public ExecutionPrecondition GetScriptPrecondition(string frameId, string elementId, string scriptName)
        {
            ArgumentValidation.ValidateString("frameId", frameId);
            ArgumentValidation.ValidateString("elementId", elementId);
            ArgumentValidation.ValidateString("scriptName", scriptName);

            ValidateProjectLoaded();
            Logger.Debug("Determining script preconditions '{0}'", scriptName);

            ScriptMetadata scriptMetadata;

            if (!TryFindScriptByName(scriptName, out scriptMetadata))
            {
                return null;
            }

            // Starts from a precondition built with 0 and merges in each sub-function's result.
            // Entries that are unknown or fail the level check return null and are skipped, so the
            // result is never null once the script itself exists.
            var precondition = new ExecutionPrecondition(0);

            // run script multiple times separated (e.g. "SCRIPT1;SCRIPT2;...")
            string[] scriptListFunctions = _workspaceContext.GetScript(_project, scriptMetadata).Functions.Split(';');
            // For example, "A;;B;" splits into "A", "", "B" and "", so only A and B are queried,
            // in that order. Names are not trimmed, so "A; B" looks up " B".
            foreach (string strSubScriptName in scriptListFunctions)
            {
                if (string.IsNullOrEmpty(strSubScriptName))
                {
                    continue;
                }

                var subPrecondition = GetFunctionPrecondition(frameId, elementId, strSubScriptName);
                if (subPrecondition != null)
                {
                    precondition.AppendPrecondition(subPrecondition);
                }
            }

            return precondition;
        }

        public void AddRegistry(IFunctionRegistry functionRegistry)
        {
            ArgumentValidation.Validate("functionRegistry", functionRegistry);
            // No duplicate or per-frame uniqueness check is made. If several registries share a
            // frame id, TryFindBoundElement uses the one added first.
            _registrationList.Add(functionRegistry);
        }

        public void RemoveRegistry(IFunctionRegistry functionRegistry)
        {
            ArgumentValidation.Validate("functionRegistry", functionRegistry);
            // Removes only the first equal entry and does nothing when the registry is absent.
            _registrationList.Remove(functionRegistry);
        }


        /// <inheritdoc />
        public void ExecuteFunction(
            string frameId,
            string elementId,
            string functionName,
            ExecuteFunctionResultValue executeFunctionResultValue = null)
        {
            // A null or empty name is ignored here, whereas the private overload would throw from
            // ValidateString.
            if (string.IsNullOrEmpty(functionName))
            {
                return;
            }

            ExecuteFunction(frameId, elementId, functionName, false, executeFunctionResultValue);
        }

        /// <inheritdoc />
        public void ExecuteStartUrlFunction(string functionName, ExecuteFunctionResultValue executeFunctionResultValue = null)
        {
            if (string.IsNullOrEmpty(functionName))
            {
                return;
            }

            // The startup path passes null frame and element ids, so CheckUserLevel finds no bound
            // element and allows the call. Only the function's IsUrlStartWeb flag gates it.
            ExecuteFunction(null, null, functionName, true, executeFunctionResultValue);
        }

        public void ExecuteScript(string frameId, string elementId, string scriptName, ExecuteFunctionResultValue executeFunctionResultValue = null)
        {
            // frameId and elementId are not validated here; they flow unchanged to each
            // sub-function.
            ArgumentValidation.ValidateString("scriptName", scriptName);

            ValidateProjectLoaded();
            Logger.Debug("Executing script '{0}'", scriptName);

            ScriptMetadata scriptMetadata;

            if (!TryFindScriptByName(scriptName, out scriptMetadata))
            {
                return;
            }

            // run script multiple times separated (e.g. "SCRIPT1;SCRIPT2;...")
            string[] scriptListFunctions = _workspaceContext.GetScript(_project, scriptMetadata).Functions.Split(';');
            // Entries run in order through the public ExecuteFunction, sharing one result-value
            // object. Unknown or unsupported entries just return, but an authorization failure
            // throws and stops the remaining entries.
            foreach (string strSubScriptName in scriptListFunctions)
            {
                if (string.IsNullOrEmpty(strSubScriptName))
                {
                    continue;
                }

                ExecuteFunction(frameId, elementId, strSubScriptName, executeFunctionResultValue);
            }
        }


        public void OnProjectLoaded(Project project)
        {
            ArgumentValidation.Validate("project", project);
            // A project can be set once. A second load without OnProjectUnloading throws
            // NotUnloadedException.
            if (_project != null)
            {
                throw new NotUnloadedException();
            }

            _project = project;
        }

        public void OnProjectUnloading()
        {
            // Throws when no project is loaded. Clearing the registries drops every frame binding
            // along with the project.
            ValidateProjectLoaded();

            _project = null;
            _registrationList.Clear();
        }

        public void OnProjectUnloaded() { }

        public bool OnSystemStatusChanging(SystemState currentSystemState, SystemFlags currentSystemFlags,
            SystemState nextSystemState, SystemFlags nextSystemFlags)
        {
            // Never vetoes a state change.
            return true;
        }

        public void OnSystemStatusChanged(SystemState systemState, SystemFlags systemFlags)
        {
            // Stored only for CheckUserLevel, which reads it on the next check.
            _currentSystemState = systemState;
        }


        public void OnApiLoaded(IRuntimeApplication application)
        {
            ArgumentValidation.Validate("application", application);
            // Like the project, the application can only be set once until OnApiUnloading clears
            // it.
            if (_application != null)
            {
                throw new NotUnloadedException();
            }

            _application = application;
        }

        public void OnApiUnloading()
        {
            ValidateApplicationLoaded();

            // Afterwards, an authenticated check on an element with a PasswordLevel throws
            // ApiNotLoadedException from CheckUserLevel.
            _application = null;
        }

        public void OnApiUnloaded() { }


        internal void AddFunction(FunctionTemplateTypes functionType, FunctionBase functionBase)
        {
            ArgumentValidation.Validate("functionBase", functionBase);

            // Each type can be bound once. A second call for the same type throws and keeps the
            // first handler.
            if (_functionTypeDictionary.ContainsKey(functionType))
            {
                throw new InvalidOperationException(
                    string.Format("Function Type '{0}' is already associated to the controller.", functionType));
            }

            _functionTypeDictionary.Add(functionType, functionBase);
        }

        private void ValidateProjectLoaded()
        {
            if (_project == null)
            {
                throw new ProjectNotLoadedException();
            }
        }

        /// <summary>
        /// Steps run in a fixed order: lookup, startup-flag filter, level check, then dispatch.
        /// Unknown names, unsupported types and non-startup functions on the startup path return
        /// silently. Only a level failure throws.
        /// </summary>
        private void ExecuteFunction(string frameId, string elementId, string functionName, bool isStartupFunction, ExecuteFunctionResultValue executeFunctionResultValue = null)
        {
            ArgumentValidation.ValidateString("functionName", functionName);

            ValidateProjectLoaded();
            Logger.Debug("Executing function '{0}'", functionName);

            FunctionTemplate templateFunction;

            if (!TryFindFunctionByName(functionName, out templateFunction))
            {
                return;
            }

            // check that the function is configured as start function if it is the startup function
            if (isStartupFunction && !templateFunction.IsUrlStartWeb)
            {
                return;
            }

            // check user level
            if (!CheckUserLevel(frameId, elementId, functionName))
            {
                throw new AuthorizationFailedException(Resources.WebLogic_Exception_AuthorizationFailed);
            }

            _functionTypeDictionary[templateFunction.TypeID].Execute(frameId, elementId, templateFunction, executeFunctionResultValue);
        }

        private bool CheckUserLevel(string frameId, string elementId, string functionName)
        {
            IElementTemplate templateElement;
            ushort passwordLevel;

            // check user level if a variable is referenced
            if (!string.IsNullOrEmpty(frameId) && !string.IsNullOrEmpty(elementId) && TryFindBoundElement(frameId, elementId, functionName, out templateElement))
            {
                if (templateElement.TryGetPropertyWithType("PasswordLevel", out passwordLevel))
                {
                    if (_currentSystemState == SystemState.Authenticated)
                    {
                        ValidateApplicationLoaded();
                        if (!_application.CheckUserLevel(passwordLevel))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (passwordLevel != 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        private bool TryFindScriptByName(string scriptName, out ScriptMetadata scriptMetadata)
        {
            // Uses a case-insensitive ordinal match. If names differ only in case, the first in
            // the project list wins.
            scriptMetadata = _project.Scripts.FirstOrDefault(x => string.Compare(x.Name, scriptName, StringComparison.OrdinalIgnoreCase) == 0);
            if (scriptMetadata == null)
            {
                Logger.Error("Script '{0}' hasn't been found.", scriptName);
                return false;
            }

            return true;
        }

        private bool TryFindFunctionByName(string functionName, out FunctionTemplate functionTemplate)
        {
            FunctionMetadata functionMetadata = _project.Functions.FirstOrDefault(x => string.Compare(x.Name, functionName, StringComparison.OrdinalIgnoreCase) == 0);
            if (functionMetadata == null)
            {
                Logger.Error("Function '{0}' hasn't been found.", functionName);
                functionTemplate = null;
                return false;
            }

            // The template is resolved from the workspace on every lookup.
            functionTemplate = _workspaceContext.GetFunction(_project, functionMetadata);
            if (!_functionTypeDictionary.ContainsKey(functionTemplate.TypeID))
            {
                Logger.Warn("Function '{0}' (Type: '{1}') is not supported.", functionName, functionTemplate.TypeID);
                // functionTemplate keeps the resolved template even though false is returned.
                return false;
            }

            return true;
        }

        private bool TryFindBoundElement(string frameId, string elementId, string functionName, out IElementTemplate elementTemplate)
        {
            ArgumentValidation.ValidateString("frameId", frameId);
            ArgumentValidation.ValidateString("elementId", elementId);
            ArgumentValidation.ValidateString("functionName", functionName);

            // The frame id match is case-sensitive, unlike the case-insensitive function and
            // script name lookups.
            IFunctionRegistry targetRegistry = _registrationList.FirstOrDefault(x => string.Compare(x.FrameId, frameId, StringComparison.InvariantCulture) == 0);
            if (targetRegistry == null)
            {
                elementTemplate = null;
                return false;
            }

            return targetRegistry.TryGetBoundElementTemplate(elementId, functionName, out elementTemplate);
        }

        private void ValidateApplicationLoaded()
        {
            if (_application == null)
            {
                throw new ApiNotLoadedException();
            }
        }
    }
}
