/*
 * Supplies the alarm list screen with its data and its columns. It passes the all-alarms screen
 * type and the alarm list control id to its base registry and overrides two of its members.
 * GetDataList copies the screen filter's settings into a query filter, asks the runtime
 * application for the matching alarms and sorts them by time received. CreateColumns builds the
 * ten fixed alarm columns. Each column receives the property-object changed handler stored at
 * construction.
 */
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Data.TemplateModel;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Controllers;
using System.Collections.Generic;
using System.Linq;
using TemplateModelExtensions = Scada.WebEngine.Data.TemplateModel.TemplateModelExtensions;
using Scada.Common;
using Microsoft.AspNet.SignalR.Json;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Represents a collection of alarms.
    /// </summary>
    internal class AlarmEventRegistry : EventMessageRegistry<IAlarm>
    {
        /// <summary>
        /// Stores a reference to the property object changed handler.
        /// </summary>
        private readonly IPropertyObjectChangedHandler _propertyObjectChangedHandler;



        /// <summary>
        /// Initializes a new instance of the AlarmEventRegistry class.
        /// </summary>
        internal AlarmEventRegistry(IEventMessageController eventMessageController, ILanguageFileRegistry languageFileRegistry, IPropertyObjectChangedHandler propertyObjectChangedHandler, ScreenTemplate screenTemplate, ScreenFilterInstance screenFilter, ScreenFilterTemplate screenFilterTemplate, ColorPaletteRegistry colorPaletteRegistry) : base(eventMessageController, languageFileRegistry, screenTemplate, screenFilter, screenFilterTemplate, colorPaletteRegistry, TemplateModelExtensions.ALL_ALARMS_SCREEN_TYPE, TemplateModelExtensions.ALARM_LIST_CONTROL_ID)
        {
            // Kept for CreateColumns, which passes it to every column it builds; it is not checked
            // for null here.
            _propertyObjectChangedHandler = propertyObjectChangedHandler;
        }


        /// <summary>
		/// Gets a list of elements used in the screen.
		/// </summary>
		protected override IEnumerable<IAlarm> GetDataList(IRuntimeApplication application)
        {
            // The query filter mirrors the screen filter: the time range is set first, then the
            // selection lists and the three state flags.
            var queryFilter = new QueryFilter();
            // Only the three listed time formats set a time range; any other value leaves the time
            // settings as a new QueryFilter has them. Relative mode passes only StartTime, so
            // EndTime is ignored there, and All ignores both.
            switch(ScreenFilter.TimeFormat)
            {
                case QueryFilter.eTimeFormat.Absolute:
                    queryFilter.SetTimeAbsolute(ScreenFilter.StartTime,ScreenFilter.EndTime);
                    break;
                case QueryFilter.eTimeFormat.Relative:
                    queryFilter.SetTimeRelative(ScreenFilter.StartTime);   
                    break;
                case QueryFilter.eTimeFormat.All:
                    queryFilter.SetTimeAll();
                    break;
            }
            // Each list is passed on as stored on the screen filter; how an empty or null list is
            // read is left to QueryFilter.
            queryFilter.SetVarNames(ScreenFilter.VarNames);
            queryFilter.SetVarIdentifications(ScreenFilter.VarIdentifications);
            queryFilter.SetEventGroups(ScreenFilter.Groups);
            queryFilter.SetEventClasses( ScreenFilter.Classes);
            queryFilter.SetEventAreas(ScreenFilter.Areas);
            queryFilter.SetEquipments(ScreenFilter.Equipments);
            // The three flags are set independently, so a screen may combine them, for example to
            // show only active alarms that are also unacknowledged.
            queryFilter.SetOnlyActive(ScreenFilter.OnlyActive);
            queryFilter.SetOnlyCleared(ScreenFilter.OnlyCleared);
            queryFilter.SetOnlyUnacknowledged(ScreenFilter.OnlyUnacknowledged);

            // The application is checked only after the filter is built, so a null application
            // still reads the whole screen filter before the argument error is raised.
            ArgumentValidation.Validate("application", application);

            // Results are sorted ascending by TimeReceivedDt, so the oldest received alarm comes
            // first; OrderBy keeps the relative order of alarms with equal times and sorts only
            // when the sequence is enumerated.
            return application.GetAlarmList(queryFilter).OrderBy(alarm => alarm.TimeReceivedDt);
        }

        /// <summary>
        /// Creates a collection of columns.
        /// </summary>
        protected override IEnumerable<ColumnInstance> CreateColumns(string listElementId)
        {
            // Columns are returned in the order they are added, starting with the three
            // timestamps. Each follows one pattern: ElementId is the list element,
            // AggregatedElementId names the alarm field, Field is its camel-cased form
            // (TimeReceived becomes timeReceived), and Title takes the header from the screen
            // filter's column settings with a localized resource string as the default.
            var columns = new List<ColumnInstance>();

            // TimeReceived takes its title from ComesHeader rather than a header named after the
            // field.
            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "TimeReceived",
                Field = JsonUtility.CamelCase("TimeReceived"),
                CodeLetter = '3',
                Title = ScreenFilter.Columns.ComesHeader.GetValueOrDefault(Resources.WebLogic_Aml_TimeReceived)
            });

            // TimeCleared takes its title from GoesHeader.
            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "TimeCleared",
                Field = JsonUtility.CamelCase("TimeCleared"),
                CodeLetter = '4',
                Title = ScreenFilter.Columns.GoesHeader.GetValueOrDefault(Resources.WebLogic_Aml_TimeCleared)
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "TimeAcknowledged",
                Field = JsonUtility.CamelCase("TimeAcknowledged"),
                CodeLetter = '5',
                Title = ScreenFilter.Columns.AcknowledgedHeader.GetValueOrDefault(Resources.WebLogic_Aml_TimeAck)
            });

            // Variable is the only column given an explicit Width; the others keep whatever
            // ColumnInstance uses by default.
            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "Variable",
                Field = JsonUtility.CamelCase("Variable"),
                CodeLetter = '0',
                Title = ScreenFilter.Columns.VariableNameHeader.GetValueOrDefault(Resources.WebLogic_Aml_VariableName),
                Width = 250
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "Value",
                Field = JsonUtility.CamelCase("Value"),
                CodeLetter = '7',
                Title = ScreenFilter.Columns.ValueHeader.GetValueOrDefault(Resources.WebLogic_Aml_Value)
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "Unit",
                Field = JsonUtility.CamelCase("Unit"),
                CodeLetter = 'R',
                Title = ScreenFilter.Columns.UnitHeader.GetValueOrDefault(Resources.WebLogic_Aml_MeasuringUnit)
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "VisualText",
                Field = JsonUtility.CamelCase("VisualText"),
                CodeLetter = '2',
                Title = ScreenFilter.Columns.VisualTextHeader.GetValueOrDefault(Resources.WebLogic_Aml_VisualText)
            });

            // UserFullName takes its title from UserNameHeader.
            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "UserFullName",
                Field = JsonUtility.CamelCase("UserFullName"),
                CodeLetter = 'K',
                Title = ScreenFilter.Columns.UserNameHeader.GetValueOrDefault(Resources.WebLogic_Aml_UserFullName)
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "Computer",
                Field = JsonUtility.CamelCase("Computer"),
                CodeLetter = '9',
                Title = ScreenFilter.Columns.ComputerHeader.GetValueOrDefault(Resources.WebLogic_Aml_Computer)
            });

            columns.Add(new ColumnInstance(_propertyObjectChangedHandler)
            {
                ElementId = listElementId,
                AggregatedElementId = "Comment",
                Field = JsonUtility.CamelCase("Comment"),
                CodeLetter = 'D',
                Title = ScreenFilter.Columns.CommentHeader.GetValueOrDefault(Resources.WebLogic_Aml_Comment)
            });

            // A new list is built on every call, so each call yields new ColumnInstance objects
            // rather than sharing earlier ones.
            return columns;
        }

    }
}
