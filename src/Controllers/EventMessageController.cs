#region Using Directives

using Scada.Common;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.WebLogic.Registries;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

#endregion

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// Represents a controller for managing event-messages and retrieving data for initially opening.
    /// </summary>
    internal class EventMessageController : IEventMessageController, IApiController, ISystemStateController
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ISession _session;
        private readonly IControllerEventSink _controllerBaseEventSink;

        /// <summary>
        /// Null while the API is not loaded; registries then receive a null application in
        /// UpdateState.
        /// </summary>
        private IRuntimeApplication _application;
        private SystemState _currentSystemState;
        private SystemFlags _currentSystemFlags;
        /// <summary>
        /// Keeps one event-message registry per valid screen and replays the latest API and system
        /// state into each one.
        /// </summary>
        private readonly List<IEventMessageRegistry> _registrationList;

        internal EventMessageController(ISession session, IControllerEventSink controllerBaseEventSink)
        {
            ArgumentValidation.Validate("session", session);
            ArgumentValidation.Validate("controllerBaseEventSink", controllerBaseEventSink);

            _session = session;
            _controllerBaseEventSink = controllerBaseEventSink;
            _registrationList = new List<IEventMessageRegistry>();
        }

        /// <summary>
        /// Adds a registry to the registrations.
        /// </summary>
        /// <param name="registry">The registry to add to the registrations.</param>
        /// <exception cref="ArgumentNullException">The specified registry is null.</exception>
        /// <exception cref="RegistryOperationException">The registry is already associated to the controller.</exception>
        public void AddRegistry(IEventMessageRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);

            // do not add registry when screen is invalid
            if (!registry.IsValidScreen)
                return;

            // Duplicates are rejected by reference or Equals. Two distinct registries with the
            // same ScreenId are both accepted, but GetRegistry only ever finds the first one.
            if (_registrationList.Contains(registry))
                throw new RegistryOperationException("The registry is already associated to the controller.");

            _registrationList.Add(registry);

            // update each registry with the current state
            registry.UpdateState(_application, _currentSystemState, _currentSystemFlags);
        }

        /// <summary>
        /// Removes a registry from the registrations.
        /// </summary>
        /// <param name="registry">The registry to remove from the registrations.</param>
        public void RemoveRegistry(IEventMessageRegistry registry)
        {
            ArgumentValidation.Validate("registry", registry);

            // do not remove registry when screen is invalid
            if (!registry.IsValidScreen)
                return;

            // Removing a registry that was never added throws, unless its screen is invalid.
            if (!_registrationList.Contains(registry))
                throw new RegistryOperationException("The registry is not associated to the controller.");

            _registrationList.Remove(registry);
        }

        /// <summary>
        /// Gets the event message data source-filter.
        /// </summary>
        /// <param name="screenId">The id of the screen.</param>
        /// <returns>The event message data source-filter.</returns>
        /// <exception cref="DataSourceException">No data source exists for the specified screen id.</exception>
        public ScreenFilterInstance GetDataSourceFilter(string screenId)
        {
            return GetRegistry(screenId).GetDataSourceFilter();
        }

        /// <summary>
        /// Updates the event message data source-filter.
        /// </summary>
        /// <param name="screenId">The id of the screen.</param>
        /// <param name="filter">The new filter.</param>
        /// <returns>The total count.</returns>
        /// <exception cref="DataSourceException">No data source exists for the specified screen id.</exception>
        public int UpdateDataSourceFilter(string screenId, ScreenFilterInstance filter)
        {
            // update data source and propagate state to update first page
            var registry = GetRegistry(screenId);
            registry.UpdateDataSourceFilter(filter);
            registry.UpdateState(_application, _currentSystemState, _currentSystemFlags);

            return registry.GetTotalCount();
        }

        /// <summary>
        /// Sets the event message data page.
        /// </summary>
        /// <param name="screenId">The id of the screen.</param>
        /// <param name="skip">The amount to skip.</param>
        /// <param name="take">The amount to take.</param>
        /// <param name="totalCount">The total amount of rows.</param>
        /// <returns>The event messages belonging to the page.</returns>
        /// <exception cref="DataSourceException">No data source exists for the specified screen id.</exception>
        public IEnumerable<IEventMessage> SetEventMessagePage(string screenId, int skip, int take, out int totalCount)
        {
            var registry = GetRegistry(screenId);
            // The page is set before the total count is read, so the count matches the page just
            // loaded.
            var result = registry.SetEventMessagePage(skip, take);
            totalCount = registry.GetTotalCount();
            return result;
        }

        /// <summary>
        /// instructs clients to add event messages.
        /// </summary>
        /// <param name="screenId">The id of the screen whose event-messages were added.</param>
        /// <param name="eventMessages">The added event-messages.</param>
        /// <param name="totalCount">The total count of the currently displayed items.</param>
        public void OnMessagesAdded(string screenId, IEnumerable<IEventMessage> eventMessages, int totalCount)
        {
            // Only forwards to the sink for this session; the registry has already computed the
            // messages and the count.
            _controllerBaseEventSink.OnMessagesAdded(_session, screenId, eventMessages, totalCount);
        }

        /// <summary>
        /// Instructs clients to insert the specified event messages at a specified position.
        /// </summary>
        /// <param name="screenId">The id of the screen whose event-messages were inserted.</param>
        /// <param name="startIndex">The index at which to insert the specified event messages.</param>
        /// <param name="eventMessages">The inserted event messages.</param>
        /// <param name="totalCount">The total count of the currently displayed items.</param>
        public void OnMessagesInserted(string screenId, int startIndex, IEnumerable<IEventMessage> eventMessages, int totalCount)
        {
            _controllerBaseEventSink.OnMessagesInserted(_session, screenId, startIndex, eventMessages, totalCount);
        }

        /// <summary>
        /// instructs clients to update event messages.
        /// </summary>
        /// <param name="screenId">The id of the screen whose event-messages were updated.</param>
        /// <param name="eventMessages">The updated event-messages.</param>
        /// <param name="totalCount">The total count of the currently displayed items.</param>
        public void OnMessagesUpdated(string screenId, IDictionary<int, IEventMessage> eventMessages, int totalCount)
        {
            _controllerBaseEventSink.OnMessagesUpdated(_session, screenId, eventMessages, totalCount);
        }

        /// <summary>
        /// instructs clients to remove event messages.
        /// </summary>
        /// <param name="screenId">The id of the screen whose event-messages were removed.</param>
        /// <param name="startIndex">The index of the first event-message to remove.</param>
        /// <param name="count">The amount of removings.</param>
        /// <param name="totalCount">The total count of the currently displayed items.</param>
        public void OnMessagesRemoved(string screenId, int startIndex, int count, int totalCount)
        {
            _controllerBaseEventSink.OnMessagesRemoved(_session, screenId, startIndex, count, totalCount);
        }

        /// <summary>
        /// Handles the event when the API has been successfully loaded by the runtime.
        /// </summary>
        /// <param name="application">The ScadaApiRuntimeApplication the data access object has been created with.</param>
        /// <exception cref="ArgumentNullException">The specified application is null.</exception>
        /// <exception cref="NotUnloadedException">The API has already been loaded.</exception>
        public void OnApiLoaded(IRuntimeApplication application)
        {
            ArgumentValidation.Validate("application", application);

            // Loading twice without an unload in between throws NotUnloadedException.
            if (_application != null)
                throw new NotUnloadedException();

            _application = application;
        }

        /// <summary>
        /// Handles the event when the API is about to be unloaded by the runtime.
        /// </summary>
        /// <exception cref="ApiNotLoadedException">The API is currenlty not loaded.</exception>
        public void OnApiUnloading()
        {
            // Unloading when nothing is loaded throws. Registries keep the old application until
            // the next UpdateState.
            ValidateApplicationLoaded();
            _application = null;
        }

        public void OnApiUnloaded()
        {
        }

        /// <summary>
        /// Handles the event when the system's status is about to change.
        /// </summary>
        /// <param name="currentSystemState">The system's current state.</param>
        /// <param name="currentSystemFlags">The system's current flag.</param>
        /// <param name="nextSystemState">The system's next state.</param>
        /// <param name="nextSystemFlags">The system's next flags.</param>
        public bool OnSystemStatusChanging(SystemState currentSystemState, SystemFlags currentSystemFlags, SystemState nextSystemState, SystemFlags nextSystemFlags)
        {
            // Never vetoes a system status change.
            return true;
        }

        /// <summary>
        /// Handles the event when the system's status has changed.
        /// </summary>
        /// <param name="systemState">The system's state.</param>
        /// <param name="systemFlags">The flag indicating the system's state.</param>
        public void OnSystemStatusChanged(SystemState systemState, SystemFlags systemFlags)
        {
            // The state is stored first so registries added later start with it.
            _currentSystemState = systemState;
            _currentSystemFlags = systemFlags;

            // update all registries with the initial value
            foreach (var registry in _registrationList.ToArray()) // loop through clone because the collection might change
            {
                registry.UpdateState(_application, _currentSystemState, _currentSystemFlags);
            }
        }

        private IEventMessageRegistry GetRegistry(string screenId)
        {
            // Screen ids are compared ordinally and case-sensitively; the first registry for a
            // screen wins.
            var registry = _registrationList.FirstOrDefault(x => x.ScreenId == screenId);
            if (registry == null)
                throw new DataSourceException(String.Format("No data source for screen id '{0}' exists", screenId));
            return registry;
        }

        #region Validation

        private void ValidateApplicationLoaded()
        {
            if (_application == null)
                throw new ApiNotLoadedException();
        }

        #endregion
    }
}
