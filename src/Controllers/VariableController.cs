/*
 * Keeps the runtime's advised variables in step with the variables that registered frames need,
 * caches their latest values, and relays value changes and system-state changes to every registry.
 * OnProjectLoaded builds name and type-id lookups from the project. OnApiLoaded subscribes to the
 * runtime's bulk-change event, whose callbacks write the value cache and forward each change to
 * the registries. Update recomputes the union of registered names after registry changes and
 * non-unloaded state changes, advises them or unadvises when none remain, and prunes cached
 * values. Writes need a loaded project and API, an authenticated writable system, and a bound
 * element whose PasswordLevel the runtime accepts.
 */
using NLog;
using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.MetadataFormat;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Registries;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Scada.WebEngine.WebLogic.Controllers
{
    internal class VariableController : IVariableController
    { 
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Registries are iterated through ToArray snapshots when notified. TryFindBoundElement
        /// searches them by frame id.
        /// </summary>
        private readonly List<IVariableRegistry> _registrationList;
        private readonly ITemplateModelContext _workspaceContext;

        /// <summary>
        /// Built with ToDictionary and the default comparer, so variable names match
        /// case-sensitively and exactly.
        /// </summary>
        private Dictionary<string, VariableMetadata> _variableCache;
        private Dictionary<int, VariableTypeMetadata> _variableTypeCache;
        /// <summary>
        /// Written by the bulk-change path, read by TryGetVariableValue, and pruned by Update to
        /// the currently advised names.
        /// </summary>
        private ConcurrentDictionary<string, object> _variableValueCache;
        private IRuntimeApplication _application;
        /// <summary>
        /// The last array computed by Update. OnApiUnloading uses it to publish null values before
        /// unadvising.
        /// </summary>
        private IEnumerable<string> _advisedVariables;

        private SystemState _currentSystemState;
        private SystemFlags _currentSystemFlags;

        private Project _project;

        internal VariableController(ITemplateModelContext workspaceContext)
        {
            ArgumentValidation.Validate("workspaceContext", workspaceContext);

            _registrationList = new List<IVariableRegistry>();

            _workspaceContext = workspaceContext;
            // Starting as Unloaded makes writes throw SystemReadOnlyException and maps registries
            // to ReadOnlyNoAuthentication until the first status change.
            _currentSystemState = SystemState.Unloaded;
        }

        public void AddRegistry(IVariableRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            ValidateProjectLoaded();

            _registrationList.Add(registry);
            try
            {
                // Update fails with ProjectNotLoadedException or MissingMetadataException before
                // the new registry receives any state.
                Update();
            }
            catch
            {
                // A registry whose variables cannot be advised is not kept, so later updates do not fail on it.
                _registrationList.Remove(registry);
                throw;
            }

            // update the control element about the current system state (changing the control element state)
            var state = DetermineSystemState(_currentSystemState, _currentSystemFlags);
            // Only the new registry gets the state here; existing registries received it when the
            // state last changed.
            registry.UpdateState(state.Item1, state.Item2);
        }

        public void RemoveRegistry(IVariableRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);
            ValidateProjectLoaded();

            _registrationList.Remove(registry);
            // Update still runs when the registry was not in the list.
            Update();
        }

        public void UpdateValue(string frameId, string elementId, string variableName, object value)
        {
            ArgumentValidation.ValidateString("variableName", variableName);

            ValidateProjectLoaded();
            ValidateApplicationLoaded();
            // Checks run in order: project, API and system state, then metadata and user level. A
            // read-only system therefore reports SystemReadOnlyException before an unknown
            // variable name is reported.
            ValidateSystemState();

            VariableMetadata metadataVariable;
            if (!_variableCache.TryGetValue(variableName, out metadataVariable))
            {
                throw new MissingMetadataException(
                    string.Format(
                        "No metadata is available for variable '{0}'. Please ensure that the compile project is valid.",
                        variableName));
            }

            // CheckUserLevel throws on any failure, so SetValue is only reached once the check
            // passes.
            CheckUserLevel(frameId, elementId, variableName);

            _application.SetValue(variableName, value);
        }

        public void UpdateValueExplicit(string frameId, string elementId, string variableName, double numValue, string strValue)
        {
            ArgumentValidation.ValidateString("variableName", variableName);

            ValidateProjectLoaded();
            ValidateApplicationLoaded();
            ValidateSystemState();

            VariableMetadata variableMetadata;
            if (!_variableCache.TryGetValue(variableName, out variableMetadata))
            {
                throw new MissingMetadataException(
                    string.Format(
                        "No metadata is available for variable '{0}'. Please ensure that the compile project is valid.",
                        variableName));
            }

            VariableTypeMetadata typeMetadata;
            // The variable's type metadata must exist before the user level is checked.
            if (!_variableTypeCache.TryGetValue(variableMetadata.TypeId, out typeMetadata))
            {
                throw new MissingMetadataException(string.Format(
                    "No metadata is available for type '{0}'. Please ensure that the compile project is valid.",
                    variableMetadata.TypeId));
            }

            CheckUserLevel(frameId, elementId, variableName);

            object value;
            SetPointDataType dataType = _workspaceContext.GetVariableType(_project, typeMetadata).Datatype;
            // The type's data type picks which argument is sent. For a String type with numValue 5
            // and strValue "on", "on" is written. For any other type, 5.0 is written as a double.
            if (dataType == SetPointDataType.String)
            {
                value = strValue;
            }
            else
            {
                value = numValue;
            }

            _application.SetValue(variableName, value);
        }

        public bool TryGetVariableTemplate(string variableName, out VariableTemplate variableTemplate)
        {
            ArgumentValidation.ValidateString("variableName", variableName);
            ValidateProjectLoaded();

            VariableMetadata metadataVariable;
            if (_variableCache.TryGetValue(variableName, out metadataVariable))
            {
                // The template is fetched from the workspace on each call and is not cached here.
                variableTemplate = _workspaceContext.GetVariable(_project, metadataVariable);
                return true;
            }

            variableTemplate = null;
            return false;
        }

        public bool TryGetVariableTypeTemplate(int typeId, out VariableTypeTemplate variableTypeTemplate)
        {
            ValidateProjectLoaded();

            VariableTypeMetadata variableTypeMetadata;
            if (_variableTypeCache.TryGetValue(typeId, out variableTypeMetadata))
            {
                variableTypeTemplate = _workspaceContext.GetVariableType(_project, variableTypeMetadata);
                return true;
            }

            variableTypeTemplate = null;
            return false;
        }

        public bool TryGetVariableValue(string variableName, out object value)
        {
            ValidateProjectLoaded();

            // Only holds values for names that were reported through UpdateSingleVariable and not
            // yet pruned. A null name makes the ConcurrentDictionary lookup throw
            // ArgumentNullException.
            return _variableValueCache.TryGetValue(variableName, out value);
        }


        public void OnApiLoaded(IRuntimeApplication application)
        {
            ArgumentValidation.Validate("application", application);

            if (_application != null)
            {
                throw new NotUnloadedException();
            }

            _application = application;
            // Update is not called here, so variables are advised to the new application at the
            // next registry change or non-unloaded status change.
            _application.VariableBulkChange += OnApplicationVariableBulkChange;
        }

        public void OnProjectLoaded(Project project)
        {
            ArgumentValidation.Validate("project", project);
            
            // ToDictionary throws ArgumentException on duplicate names or type ids. Unlike
            // OnApiLoaded, a second load replaces the caches rather than throwing, and the value
            // cache starts empty.
            _variableCache = project.Variables.ToDictionary(x => x.Name, y => y);
            _variableTypeCache = project.VariableTypes.ToDictionary(x => x.TypeId, y => y);
            _variableValueCache = new ConcurrentDictionary<string, object>();
            _project = project;
        }

        public void OnApiUnloading()
        {
            ValidateApplicationLoaded();

            if (_advisedVariables != null)
            {
                // Pushes null for every advised variable through UpdateSingleVariable, so
                // registries drop their shown values before the event subscription is removed.
                SetAllAdvisedVariablesToNull(_advisedVariables);
            }

            _application.UnadviseVariables();
            _application.VariableBulkChange -= OnApplicationVariableBulkChange;
            _application = null;
        }

        public void OnApiUnloaded() { }

        public void OnProjectUnloading()
        {
            // Registries are cleared without unadvising or calling Update. With the caches set to
            // null, later runtime events are logged and dropped, and public calls fail
            // ValidateProjectLoaded.
            _registrationList.Clear();

            _variableCache = null;
            _variableTypeCache = null;
            _variableValueCache = null;

            _project = null;
        }

        public void OnProjectUnloaded() { }

        public bool OnSystemStatusChanging(SystemState currentSystemState, SystemFlags currentSystemFlags,
            SystemState nextSystemState, SystemFlags nextSystemFlags)
        {
            return true;
        }

        public void OnSystemStatusChanged(SystemState systemState, SystemFlags systemFlags)
        {
            // State is stored before the registries are notified, then every registry receives the
            // same mapped state.
            _currentSystemState = systemState;
            _currentSystemFlags = systemFlags;
            var state = DetermineSystemState(systemState, systemFlags);
            foreach (var registry in _registrationList.ToArray())
            {
                registry.UpdateState(state.Item1, state.Item2);
            }

            // if the system is not unloaded, update the system and also the ControlElements
            if (systemState != SystemState.Unloaded)
            {
                // Update needs a loaded project, so any non-Unloaded state reported without a
                // project throws ProjectNotLoadedException.
                Update();
            }
        }

        private void ValidateApplicationLoaded()
        {
            if (_application == null)
            {
                throw new ApiNotLoadedException();
            }
        }

        private void ValidateProjectLoaded()
        {
            // All four are set together in OnProjectLoaded and cleared together in
            // OnProjectUnloading.
            if (_project == null || _variableCache == null || _variableTypeCache == null || _variableValueCache == null)
            {
                throw new ProjectNotLoadedException();
            }
        }

        private void ValidateSystemState()
        {
            // Both conditions are required: an authenticated session without the Writable flag is
            // still treated as read-only.
            if (_currentSystemState != SystemState.Authenticated ||
                !_currentSystemFlags.HasFlag(SystemFlags.Writable))
            {
                throw new SystemReadOnlyException("The system is read-only.");
            }
        }

        private void OnApplicationVariableBulkChange(object sender, IVariable eventVariable)
        {
            ArgumentValidation.Validate("sender", sender);
            ArgumentValidation.Validate("eventVariable", eventVariable);

            Logger.Debug("Update received from Runtime: '{0}'", eventVariable.Name);
            UpdateSingleVariable(eventVariable);
        }

        private void UpdateSingleVariable(IVariable eventVariable)
        {
            string variableName = eventVariable.Name;
            Logger.Debug("Processing variable value update of '{0}'", eventVariable.Name);

            // Uses the same condition as ValidateProjectLoaded, but logs and returns instead of
            // throwing. This path also serves the runtime event and SetAllAdvisedVariablesToNull.
            if (_project == null || _variableCache == null || _variableTypeCache == null || _variableValueCache == null)
            {
                Logger.Warn("Variable '{0}': No project is loaded.", variableName);
                return;
            }

            VariableTemplate variableTemplate;
            // Variables without metadata are neither cached nor forwarded.
            if (!TryGetVariableTemplate(variableName, out variableTemplate))
            {
                Logger.Warn("Variable '{0}': No metadata has been found.", variableName);
                return;
            }

            // Stores the latest value whether or not the name is currently advised; Update's
            // pruning removes stale entries later.
            _variableValueCache.AddOrUpdate(variableName, eventVariable.Value, (key, objOld) => { return eventVariable.Value; });

            Logger.Debug("Variable '{0}': Updating registries...", variableName);
            foreach (IVariableRegistry registry in _registrationList.ToArray())
            {
                registry.UpdateValue(eventVariable, variableTemplate);
            }

        }

        private void Update()
        {
            ValidateProjectLoaded();

            // SelectMany is lazy; the names are read in the loop below.
            IEnumerable<string> registeredVariables =
                _registrationList.SelectMany(x => x.RegisteredVariables);

            HashSet<string> currentVariableList = new HashSet<string>();
            foreach (string variableName in registeredVariables)
            {
                if (!TryGetVariableTemplate(variableName, out _))
                {
                    // One unknown name aborts the whole update before anything is advised, leaving
                    // the previous advise set and _advisedVariables unchanged.
                    throw new MissingMetadataException(
                        string.Format(
                            "No metadata is available for variable '{0}'. Please ensure that the compile project is valid.",
                            variableName));
                }

                currentVariableList.Add(variableName);
            }

            // The HashSet already removes duplicates. For example, registries listing {A,B} and
            // {B,C} advise A, B and C once each.
            _advisedVariables = currentVariableList.Distinct().ToArray();

            if (_application != null)
            {
                if (_advisedVariables.Any())
                {
                    _application.BulkAdviseVariables(_advisedVariables);
                }
                else
                {
                    // With no names left, everything is unadvised instead of advising an empty
                    // list.
                    _application.UnadviseVariables();
                }
            }
            else
            {
                // Without an API, each needed variable is pushed to the registries as a null value
                // built with 0 and DateTime.MinValue.
                SetAllAdvisedVariablesToNull(_advisedVariables);
            }

            // remove unused registered variables from _variableValueCache (memory leak protection)
            var deprecatedVariables =
                _variableValueCache.Keys.Except(_advisedVariables);
            foreach (string deprecatedVariable in deprecatedVariables)
            {
                _variableValueCache.TryRemove(deprecatedVariable, out _);
            }
        }

        private void SetAllAdvisedVariablesToNull(IEnumerable<string> advisedVariables)
        {
            foreach (var variableName in advisedVariables)
            {
                UpdateSingleVariable(new Variable(variableName, null, 0, DateTime.MinValue));
            }
        }

        public void CheckUserLevel(string frameId, string elementId, string variableName)
        {
            // Uses null checks only; ValidateString in TryFindBoundElement then rejects empty ids.
            ArgumentValidation.Validate("frameId", frameId);
            ArgumentValidation.Validate("elementId", elementId);
            ArgumentValidation.Validate("variableName", variableName);

            IElementTemplate templateElement;
            if (!TryFindBoundElement(frameId, elementId, variableName, out templateElement))
            {
                // Stricter than the function check: an element that is not bound throws instead of
                // passing.
                throw new AuthorizationFailedException(Resources.WebLogic_Exception_AuthorizationFailed);
            }

            ushort passwordLevel;
            if (!templateElement.TryGetPropertyWithType("PasswordLevel", out passwordLevel))
            {
                // A bound element without a PasswordLevel throws a plain Exception.
                throw new Exception(string.Format("The property \"PasswordLevel\" was not found for frame {0}, element {1} with variable {2}", frameId, elementId, variableName));
            }

            // check user rights
            if (_currentSystemState != SystemState.Authenticated)
            {
                throw new AuthorizationFailedException(Resources.WebLogic_Exception_AuthorizationFailed);
            }

            ValidateApplicationLoaded();
            
            if (!_application.CheckUserLevel(passwordLevel))
            {
                throw new AuthorizationFailedException(Resources.WebLogic_Exception_AuthorizationFailed);
            }
        }

        private bool TryFindBoundElement(string frameId, string elementId, string variableName, out IElementTemplate elementTemplate)
        {
            ArgumentValidation.ValidateString("frameId", frameId);
            ArgumentValidation.ValidateString("elementId", elementId);
            ArgumentValidation.ValidateString("variableName", variableName);

            IVariableRegistry targetRegistry =
                _registrationList.FirstOrDefault(
                    x => string.Compare(x.FrameId, frameId, StringComparison.InvariantCulture) == 0);

            if (targetRegistry == null)
            {
                elementTemplate = null;
                return false;
            }

            return targetRegistry.TryGetBoundElementTemplate(elementId, variableName, out elementTemplate);
        }

        /// <summary>Determines the state of the system iteself.</summary>
        /// <param name="systemState">State of the system.</param>
        /// <param name="systemFlags">The system flags.</param>
        /// <returns>Tuple&lt;ElementState, ElementFlags&gt;.</returns>
        private static Tuple<ElementState, ElementFlags> DetermineSystemState(SystemState systemState, SystemFlags systemFlags)
        {
            ElementState state = ElementState.ReadOnlyNoAuthentication; // default state
            ElementFlags flags = ElementFlags.None; // default flags

            // update the control element about the system state
            if (systemState == SystemState.Authenticated)
            {
                state = ElementState.ReadOnlyAuthenticated;
                if (systemFlags.HasFlag(SystemFlags.Writable))
                {
                    flags |= ElementFlags.Writable;
                }
            }

            return new Tuple<ElementState, ElementFlags>(state, flags);
        }
    }
}
