/*
 * Supplies the chronological event list screen. It turns the screen filter's time range and
 * selection lists into a QueryFilter and asks the runtime application for matching events, sorted
 * by receive time. It also defines the seven columns the list can show. The base registry calls
 * GetDataList when it refreshes data and CreateColumns when it applies filter settings. It then
 * keeps only the columns whose code letters appear in the filter's visible-column string.
 */
using Microsoft.AspNet.SignalR.Json;
using Scada.Common;
using Scada.WebEngine.APIRuntimeConnector;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Controllers;
using System.Collections.Generic;
using System.Linq;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Binds the base registry to the AmlCelWebScreen type and the ChronologicEventList control, so
    /// only that list element receives the columns and data built here.
    /// </summary>
    public class ChronologicEventRegistry : EventMessageRegistry<IEvent>
    {
        /// <summary>
        /// Passed to every ColumnInstance created in CreateColumns; this is its only use here.
        /// </summary>
        private readonly IPropertyObjectChangedHandler _propertyObjectChangedHandler;

        internal ChronologicEventRegistry(
            IEventMessageController eventMessageController,
            ILanguageFileRegistry languageFileRegistry,
            IPropertyObjectChangedHandler propertyObjectChangedHandler,
            ScreenTemplate screenTemplate,
            ScreenFilterInstance screenFilter,
            ScreenFilterTemplate screenFilterTemplate,
            ColorPaletteRegistry colorPaletteRegistry)
            : base(eventMessageController, languageFileRegistry, screenTemplate, screenFilter, screenFilterTemplate, colorPaletteRegistry,
                ScreenTypes.AmlCelWebScreen, MdiControlIds.ChronologicEventList)
        {
            _propertyObjectChangedHandler = propertyObjectChangedHandler;
        }

        /// <summary>
        /// The base class calls this only when the system is authenticated and ScreenFilter is set,
        /// so ScreenFilter is not null here.
        /// </summary>
        protected override IEnumerable<IEvent> GetDataList(IRuntimeApplication application)
        {
            QueryFilter eventDataFilter = new QueryFilter();

            // A time format other than these three leaves the QueryFilter's time settings as the
            // constructor set them.
            switch (ScreenFilter.TimeFormat)
            {
                case QueryFilter.eTimeFormat.Absolute:
                    eventDataFilter.SetTimeAbsolute(ScreenFilter.StartTime, ScreenFilter.EndTime);
                    break;
                case QueryFilter.eTimeFormat.Relative:
                    // Relative mode passes only StartTime; EndTime is not used in this case.
                    eventDataFilter.SetTimeRelative(ScreenFilter.StartTime);
                    break;
                case QueryFilter.eTimeFormat.All:
                    eventDataFilter.SetTimeAll();
                    break;
            }

            // add further filtering
            eventDataFilter.SetVarNames(ScreenFilter.VarNames);
            eventDataFilter.SetVarIdentifications(ScreenFilter.VarIdentifications);
            eventDataFilter.SetEventGroups(ScreenFilter.Groups);
            eventDataFilter.SetEventClasses(ScreenFilter.Classes);
            eventDataFilter.SetEventAreas(ScreenFilter.Areas);
            eventDataFilter.SetEquipments(ScreenFilter.Equipments);

            // The application argument is checked only after the filter has been built, just
            // before it is used.
            ArgumentValidation.Validate(nameof(application), application);
            // OrderBy is deferred, so the sort runs each time the base class enumerates the stored
            // result, for example in GetTotalCount and SetEventMessagePage. Events come out in
            // ascending TimeReceivedDt order, earliest first.
            return application.GetEventList(eventDataFilter)
                .OrderBy(item => item.TimeReceivedDt);
        }

        /// <summary>
        /// Builds a fresh list on each call. The base class picks the visible columns and registers
        /// Title for translation on these same objects, which works because the result is a
        /// materialized List. CodeLetter is the key that the filter's visible-column string uses:
        /// for example, "320" shows time received, visual text and variable, in that order.
        /// </summary>
        protected override IEnumerable<ColumnInstance> CreateColumns(string listElementId)
        {
            // The Variable and Value columns name their fields with string literals rather than
            // IEvent members. Only the Variable column sets a Width, of 250.
            List<ColumnInstance> columns = new List<ColumnInstance>
            {
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    // Title takes the header set in the filter's column settings, with the
                    // localized resource passed as the default.
                    ElementId = listElementId,
                    AggregatedElementId = nameof(IEvent.TimeReceived),
                    Field = nameof(IEvent.TimeReceived).CamelCase(),
                    CodeLetter = '3',
                    Title = ScreenFilter.Columns.ComesHeader.GetValueOrDefault(Resources.WebLogic_Cel_TimeReceived)
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = nameof(IEvent.VisualText),
                    Field = nameof(IEvent.VisualText).CamelCase(),
                    CodeLetter = '2',
                    Title = ScreenFilter.Columns.VisualTextHeader.GetValueOrDefault(Resources.WebLogic_Cel_VisualText)
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = "Variable",
                    Field = "Variable".CamelCase(),
                    CodeLetter = '0',
                    Title = ScreenFilter.Columns.VariableNameHeader.GetValueOrDefault(Resources.WebLogic_Cel_VariableName),
                    Width = 250
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = "Value",
                    Field = "Value".CamelCase(),
                    CodeLetter = '7',
                    Title = ScreenFilter.Columns.ValueHeader.GetValueOrDefault(Resources.WebLogic_Cel_Value)
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = nameof(IEvent.Unit),
                    Field = nameof(IEvent.Unit).CamelCase(),
                    CodeLetter = 'R',
                    Title = ScreenFilter.Columns.UnitHeader.GetValueOrDefault(Resources.WebLogic_CEL_MeasuringUnit)
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = nameof(IEvent.UserFullName),
                    Field = nameof(IEvent.UserFullName).CamelCase(),
                    CodeLetter = 'K',
                    Title = ScreenFilter.Columns.UserNameHeader.GetValueOrDefault(Resources.WebLogic_Cel_UserFullName)
                },
                new ColumnInstance(_propertyObjectChangedHandler)
                {
                    ElementId = listElementId,
                    AggregatedElementId = nameof(IEvent.Computer),
                    Field = nameof(IEvent.Computer).CamelCase(),
                    CodeLetter = '9',
                    Title = ScreenFilter.Columns.ComputerHeader.GetValueOrDefault(Resources.WebLogic_Cel_Computer)
                }
            };

            return columns;
        }
    }
}
