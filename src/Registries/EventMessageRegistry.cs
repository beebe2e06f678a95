/*
 * Holds the shared logic of event-message list screens. It keeps the one list element that matches
 * the configured control id and applies the filter's visible columns, row colours and column-title
 * translation to it. It also caches the event list a subclass fetches. UpdateState records the
 * system state, refetches data only when authenticated with a filter present, then copies a
 * derived element state and flags onto the registered element. Paging and counting read the cached
 * list, while UpdateDataSourceFilter swaps the filter and reapplies column settings without
 * refetching data.
 */
using Scada.Common;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.WebLogic.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Subclasses supply GetDataList and CreateColumns; TEventMessage must be an IEventMessage so
    /// pages can be cast to that interface for callers.
    /// </summary>
    public abstract class EventMessageRegistry<TEventMessage> : IEventMessageRegistry where TEventMessage : IEventMessage
    {
        private readonly IEventMessageController _eventMessageController;
        private readonly ILanguageFileRegistry _languageFileRegistry;
        private readonly ScreenTemplate _screenTemplate;
        private readonly AmlCelScreenFilterTemplate _screenFilterTemplate;
        private readonly ScreenTypes _screenType;
        private readonly MdiControlIds _validListControlId;
        /// <summary>
        /// Only entries keyed by _validListControlId are ever added, so this holds at most one
        /// element; a second registration of that control id replaces the first.
        /// </summary>
        private readonly Dictionary<MdiControlIds, Tuple<IElementTemplate, IElementInstance>> _registrationDictionary;
        private readonly IColorPaletteRegistry _colorPaletteRegistry;
        /// <summary>
        /// Null when the filter passed in is not an AmlCelScreenFilterInstance; while it is null,
        /// no data is fetched and no columns are set.
        /// </summary>
        protected AmlCelScreenFilterInstance ScreenFilter;
        private Tuple<int, int> _currentPageTuple;

        private SystemState _currentSystemState;
        private SystemFlags _currentSystemFlags;
        /// <summary>
        /// Null until an authenticated refresh with a filter; reset to null whenever a refresh
        /// finds either one missing.
        /// </summary>
        private IEnumerable<TEventMessage> _currentEventList;

        protected abstract IEnumerable<ColumnInstance> CreateColumns(string listElementId);
        protected abstract IEnumerable<TEventMessage> GetDataList(IRuntimeApplication application);

        protected EventMessageRegistry(IEventMessageController eventMessageController, ILanguageFileRegistry languageFileRegistry,
            ScreenTemplate screenTemplate, ScreenFilterInstance screenFilter, ScreenFilterTemplate screenFilterTemplate, 
            IColorPaletteRegistry colorPaletteRegistry, ScreenTypes screenType, MdiControlIds validListControlId)
        {
            _eventMessageController = eventMessageController;
            _languageFileRegistry = languageFileRegistry;

            _screenTemplate = screenTemplate;
            // A template or filter of another type becomes null here; UpdateFilterSettings then
            // leaves the columns, and the row colours, unset.
            _screenFilterTemplate = screenFilterTemplate as AmlCelScreenFilterTemplate;
            _screenType = screenType;

            _validListControlId = validListControlId;
            _currentPageTuple = null;
            ScreenFilter = screenFilter as AmlCelScreenFilterInstance;
            _colorPaletteRegistry = colorPaletteRegistry;

            _registrationDictionary = new Dictionary<MdiControlIds, Tuple<IElementTemplate, IElementInstance>>();
        }

        public string ScreenId
        {
            get { return _screenTemplate.ScreenId; }
        }

        public bool IsValidScreen => _screenTemplate.Type == _screenType;

        /// <summary>
        /// Elements whose template lacks an MdiControlId property are ignored, with no settings
        /// refresh. A matching element starts in LoginFormFrame until UpdateState applies the real
        /// state. Any other control id is not stored but still reapplies settings to the element
        /// already held.
        /// </summary>
        public void Register(IElementInstance elementInstance, IElementTemplate elementTemplate)
        {
            MdiControlIds mdiControlId;
            if (!elementTemplate.TryGetPropertyWithType("MdiControlId", out mdiControlId))
            {
                return;
            }

            if (mdiControlId == _validListControlId)
            {
                elementInstance.State = ElementState.LoginFormFrame;
                _registrationDictionary[mdiControlId] = new Tuple<IElementTemplate, IElementInstance>(elementTemplate, elementInstance);
            }

            UpdateFilterSettings();
        }

        /// <summary>
        /// Order matters: the state is stored before UpdateDataSource, which reads it to decide
        /// whether to fetch.
        /// </summary>
        public void UpdateState(IRuntimeApplication application, SystemState systemState, SystemFlags systemFlags)
        {
            _currentSystemState = systemState;
            _currentSystemFlags = systemFlags;
            UpdateDataSource(application);

            var stateCombination = DetermineSystemState(systemState, systemFlags);
            foreach (var registrationTuple in _registrationDictionary)
            {
                registrationTuple.Value.Item2.State = stateCombination.Item1;
                registrationTuple.Value.Item2.Flags = stateCombination.Item2;
            }
        }

        public ScreenFilterInstance GetDataSourceFilter()
        {
            return ScreenFilter;
        }

        public void UpdateDataSourceFilter(ScreenFilterInstance filter)
        {
            // The new filter must cast to AmlCelScreenFilterInstance. Columns are rebuilt at once,
            // but the cached event list stays as it was until the next UpdateState.
            ScreenFilter = ArgumentValidation.ValidateAndCastToObject<AmlCelScreenFilterInstance>(nameof(filter), filter);
            UpdateFilterSettings();
        }

        /// <summary>
        /// With no cached list, returns an empty list and leaves the stored page unchanged.
        /// Otherwise skip 20 and take 10 yield items 21 to 30, and fewer come back near the end.
        /// </summary>
        public IEnumerable<IEventMessage> SetEventMessagePage(int skip, int take)
        {
            if (_currentEventList == null)
            {
                return new List<IEventMessage>();
            }

            _currentPageTuple = new Tuple<int, int>(skip, take);
            return _currentEventList.Skip(skip).Take(take).Cast<IEventMessage>();
        }

        public int GetTotalCount()
        {
            // Counts by enumerating the cached sequence; returns 0 when nothing is cached.
            return _currentEventList?.Count() ?? 0;
        }

        private void UpdateDataSource(IRuntimeApplication application)
        {
            // Clearing the cache here makes paging return an empty list and the count 0 until an
            // authenticated refresh succeeds.
            if (_currentSystemState != SystemState.Authenticated || ScreenFilter == null)
            {
                _currentEventList = null;
                return;
            }

            // Columns and colours are reapplied before fetching, so the element matches the filter
            // the data is queried with.
            UpdateFilterSettings();

            _currentEventList = GetDataList(application);
        }

        /// <summary>
        /// VisibleColumnHeader is read letter by letter, each letter mapped to the first column
        /// with that CodeLetter. Unknown letters drop out, and a repeated letter shows its column
        /// twice. Row colours are registered only when the template cast succeeded. Every column's
        /// Title is registered for translation, visible or not.
        /// </summary>
        private void UpdateFilterSettings()
        {
            foreach (var kvp in _registrationDictionary)
            {
                if (kvp.Key == _validListControlId && ScreenFilter != null)
                {
                    var columnInstances = CreateColumns(kvp.Value.Item1.ElementId);
                    var visibleColumnInstances = ScreenFilter.Columns.VisibleColumnHeader
                        .ToCharArray()
                        .Select(columnChar => columnInstances.FirstOrDefault(x => x.CodeLetter == columnChar))
                        .Where(x => x != null);

                    var elementInstance = kvp.Value.Item2;
                    elementInstance.SetPropertyArray("Columns", visibleColumnInstances.ToArray());

                    if (_screenFilterTemplate != null)
                    {
                        _colorPaletteRegistry.Register(elementInstance, nameof(_screenFilterTemplate.RowColor1), _screenFilterTemplate.RowColor1);
                        _colorPaletteRegistry.Register(elementInstance, nameof(_screenFilterTemplate.RowColor2), _screenFilterTemplate.RowColor2);
                    }

                    foreach (var columnInstance in columnInstances)
                    {
                        _languageFileRegistry.Register(columnInstance, nameof(ColumnInstance.Title));
                    }
                }
            }
        }

        /// <summary>
        /// Any state other than Authenticated gives LoginFormFrame with no flags. Authenticated
        /// gives RegisteredForLoggedInUser, plus Editable only when the Writable flag is set.
        /// </summary>
        private static Tuple<ElementState, ElementFlags> DetermineSystemState(SystemState systemState, SystemFlags systemFlags)
        {
            var elementState = ElementState.LoginFormFrame;
            var elementFlags = ElementFlags.None;

            if (systemState == SystemState.Authenticated)
            {
                elementState = ElementState.RegisteredForLoggedInUser;
                if (systemFlags.HasFlag(SystemFlags.Writable))
                {
                    elementFlags |= ElementFlags.Editable;
                }
            }

            return new Tuple<ElementState, ElementFlags>(elementState, elementFlags);
        }
    }
}
