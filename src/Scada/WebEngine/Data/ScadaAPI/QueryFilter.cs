/*
 * Query criteria for alarm and event lists, filled in through setter methods and read back through
 * properties with private setters. The time window has three modes, and each time setter writes
 * only its own fields. Values from an earlier call therefore stay in StartTime and EndTime and
 * should be read according to TimeFormat. The name, group, class, area and equipment lists stay
 * null until they are set.
 */
using System;
using System.Collections.Generic;

namespace Scada.WebEngine.Data.ScadaAPI
{
    /// <summary>
    /// The criteria of an alarm or event query, kept as the setters were given them.
    /// </summary>
    public class QueryFilter
    {
        public enum eTimeFormat
        {
            Absolute,
            Relative,
            All
        }

        /// <summary>
        /// A new filter reports All, and StartTime and EndTime hold default(DateTime), which is
        /// DateTime.MinValue, until a time setter writes them.
        /// </summary>
        public eTimeFormat TimeFormat { get; private set; } = eTimeFormat.All;
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        /// <summary>
        /// The setters keep the enumerable they receive rather than a copy, so a lazy query passed
        /// in is evaluated again each time a reader enumerates it.
        /// </summary>
        public IEnumerable<string> VarNames { get; private set; }
        public IEnumerable<string> VarIdentifications { get; private set; }
        public IEnumerable<string> EventGroups { get; private set; }
        public IEnumerable<string> EventClasses { get; private set; }
        public IEnumerable<string> EventAreas { get; private set; }
        public IEnumerable<string> Equipments { get; private set; }
        /// <summary>
        /// Each flag is false until its setter runs, and no setter changes another flag.
        /// </summary>
        public bool OnlyActive { get; private set; }
        public bool OnlyCleared { get; private set; }
        public bool OnlyUnacknowledged { get; private set; }

        public void SetTimeAbsolute(DateTime startTime, DateTime endTime)
        {
            TimeFormat = eTimeFormat.Absolute;
            StartTime = startTime;
            EndTime = endTime;
        }

        /// <summary>
        /// Only StartTime is written here. After SetTimeAbsolute(a, b) then SetTimeRelative(c),
        /// StartTime is c and EndTime is still b.
        /// </summary>
        public void SetTimeRelative(DateTime startTime)
        {
            TimeFormat = eTimeFormat.Relative;
            StartTime = startTime;
        }

        /// <summary>
        /// Only the mode changes here; the start and end times keep whatever an earlier call
        /// stored.
        /// </summary>
        public void SetTimeAll()
        {
            TimeFormat = eTimeFormat.All;
        }

        public void SetVarNames(IEnumerable<string> varNames) { VarNames = varNames; }
        public void SetVarIdentifications(IEnumerable<string> varIdentifications) { VarIdentifications = varIdentifications; }
        public void SetEventGroups(IEnumerable<string> groups) { EventGroups = groups; }
        public void SetEventClasses(IEnumerable<string> classes) { EventClasses = classes; }
        public void SetEventAreas(IEnumerable<string> areas) { EventAreas = areas; }
        public void SetEquipments(IEnumerable<string> equipments) { Equipments = equipments; }
        public void SetOnlyActive(bool onlyActive) { OnlyActive = onlyActive; }
        public void SetOnlyCleared(bool onlyCleared) { OnlyCleared = onlyCleared; }
        public void SetOnlyUnacknowledged(bool onlyUnacknowledged) { OnlyUnacknowledged = onlyUnacknowledged; }
    }
}
