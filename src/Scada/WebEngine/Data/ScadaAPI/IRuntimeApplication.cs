using System;
using System.Collections.Generic;

namespace Scada.WebEngine.Data.ScadaAPI
{
    /// <summary>
    /// A logged-in connection to the SCADA runtime.
    /// </summary>
    public interface IRuntimeApplication
    {
        /// <summary>
        /// Raised with the current value of an advised variable, and with each change of it.
        /// </summary>
        event EventHandler<IVariable> VariableBulkChange;

        /// <summary>
        /// Raised when the connection closes.
        /// </summary>
        event EventHandler Closing;

        bool CheckUserLevel(ushort passwordLevel);
        void SetValue(string variableName, object value);
        void BulkAdviseVariables(IEnumerable<string> variableNames);
        void UnadviseVariables();
        void Disconnect();
        IEnumerable<IAlarm> GetAlarmList(QueryFilter filter);
        IEnumerable<IEvent> GetEventList(QueryFilter filter);
    }

    public interface IVariable
    {
        string Name { get; }
        object Value { get; }
    }

    public class Variable : IVariable
    {
        public Variable(string name, object value, int quality, DateTime timeStamp)
        {
            Name = name;
            Value = value;
            Quality = quality;
            TimeStamp = timeStamp;
        }

        public string Name { get; }
        public object Value { get; }
        public int Quality { get; }
        public DateTime TimeStamp { get; }
    }

    /// <summary>
    /// A message of an alarm or event list, with the fields that its columns show.
    /// </summary>
    public interface IEventMessage
    {
        DateTime TimeReceivedDt { get; }
        string TimeReceived { get; }
        string Variable { get; }
        object Value { get; }
        string Unit { get; }
        string VisualText { get; }
        string UserFullName { get; }
        string Computer { get; }
    }

    /// <summary>
    /// An alarm is active until it has a cleared time, and unacknowledged until it has an
    /// acknowledged time.
    /// </summary>
    public interface IAlarm : IEventMessage
    {
        string TimeCleared { get; }
        string TimeAcknowledged { get; }
        string Comment { get; }
    }

    public interface IEvent : IEventMessage
    {
    }
}
