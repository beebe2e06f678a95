// Stand-in for the SCADA runtime connection (Scada.WebEngine.APIRuntimeConnector). The runtime is a
// server that commands devices and is not rebuilt here: this plain in-process replacement holds the
// users, the current variable values, the alarms and the events that its host (the example, a test)
// fills in, and changes a process value as a device would. It dials no network; the connector
// address is kept only.
using System;
using System.Collections.Generic;
using System.Linq;
using Scada.WebEngine.CryptShared;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.Localization;
using Scada.WebEngine.WebLogic.Controllers;

namespace Scada.WebEngine.APIRuntimeConnector
{
    public class RuntimeApplication : IRuntimeApplication
    {
        private static readonly object SyncObject = new object();
        private static readonly Dictionary<string, Tuple<string, ushort>> UserTable = new Dictionary<string, Tuple<string, ushort>>();
        private static readonly List<RuntimeApplication> OpenConnections = new List<RuntimeApplication>();

        /// <summary>
        /// The current value of each variable, by name.
        /// </summary>
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static readonly List<RuntimeAlarm> Alarms = new List<RuntimeAlarm>();
        public static readonly List<RuntimeEvent> Events = new List<RuntimeEvent>();

        private readonly ushort _userLevel;
        private HashSet<string> _advisedVariables = new HashSet<string>();

        public RuntimeApplication(string username, string encryptedPassword, ulong clientSalt, ulong serverSalt,
            string projectName, string connectorServerAddress)
        {
            Tuple<string, ushort> user;
            lock (SyncObject)
            {
                if (username == null || !UserTable.TryGetValue(username, out user)
                    || PasswordCrypt.EncryptPasswort(user.Item1, serverSalt, clientSalt) != encryptedPassword)
                    throw new AuthorizationFailedException(Resources.WebLogic_Exception_AuthorizationFailed);

                _userLevel = user.Item2;
                ProjectName = projectName;
                ConnectorServerAddress = connectorServerAddress;
                OpenConnections.Add(this);
            }
        }

        public event EventHandler<IVariable> VariableBulkChange;
        public event EventHandler Closing;

        public string ProjectName { get; }
        public string ConnectorServerAddress { get; }

        /// <summary>
        /// Adds a user of the runtime, or replaces the one of that name.
        /// </summary>
        public static void AddUser(string username, string password, ushort userLevel)
        {
            lock (SyncObject)
                UserTable[username] = Tuple.Create(password, userLevel);
        }

        /// <summary>
        /// Changes a process value as the device would, and tells every connection that advises it.
        /// </summary>
        public static void ChangeProcessValue(string variableName, object value)
        {
            RuntimeApplication[] receivers;
            lock (SyncObject)
            {
                Values[variableName] = value;
                receivers = OpenConnections.Where(x => x._advisedVariables.Contains(variableName)).ToArray();
            }

            foreach (var receiver in receivers)
                receiver.VariableBulkChange?.Invoke(receiver, new Variable(variableName, value, 0, DateTime.Now));
        }

        /// <summary>
        /// Disconnects every open connection.
        /// </summary>
        public static void CloseFinally()
        {
            RuntimeApplication[] connections;
            lock (SyncObject)
                connections = OpenConnections.ToArray();

            foreach (var connection in connections)
                connection.Disconnect();
        }

        public bool CheckUserLevel(ushort passwordLevel)
        {
            return passwordLevel <= _userLevel;
        }

        public void SetValue(string variableName, object value)
        {
            ChangeProcessValue(variableName, value);
        }

        public void BulkAdviseVariables(IEnumerable<string> variableNames)
        {
            var current = new List<IVariable>();
            lock (SyncObject)
            {
                _advisedVariables = new HashSet<string>(variableNames);
                foreach (var variableName in _advisedVariables)
                {
                    object value;
                    if (Values.TryGetValue(variableName, out value))
                        current.Add(new Variable(variableName, value, 0, DateTime.Now));
                }
            }

            foreach (var variable in current)
                VariableBulkChange?.Invoke(this, variable);
        }

        public void UnadviseVariables()
        {
            lock (SyncObject)
                _advisedVariables = new HashSet<string>();
        }

        public void Disconnect()
        {
            lock (SyncObject)
            {
                if (!OpenConnections.Remove(this))
                    return;
            }

            Closing?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<IAlarm> GetAlarmList(QueryFilter filter)
        {
            lock (SyncObject)
            {
                return Alarms.Where(x => IsNamed(filter, x)
                        && (!filter.OnlyActive || string.IsNullOrEmpty(x.TimeCleared))
                        && (!filter.OnlyCleared || !string.IsNullOrEmpty(x.TimeCleared))
                        && (!filter.OnlyUnacknowledged || string.IsNullOrEmpty(x.TimeAcknowledged)))
                    .ToArray();
            }
        }

        public IEnumerable<IEvent> GetEventList(QueryFilter filter)
        {
            lock (SyncObject)
                return Events.Where(x => IsNamed(filter, x)).ToArray();
        }

        /// <summary>
        /// Without variable names in the filter every message is named.
        /// </summary>
        private static bool IsNamed(QueryFilter filter, IEventMessage eventMessage)
        {
            return filter.VarNames == null || !filter.VarNames.Any() || filter.VarNames.Contains(eventMessage.Variable);
        }
    }

    /// <summary>
    /// A message as the runtime lists it.
    /// </summary>
    public class RuntimeEvent : IEvent
    {
        public DateTime TimeReceivedDt { get; set; }
        public string TimeReceived => TimeReceivedDt.ToString("yyyy-MM-dd HH:mm:ss");
        public string Variable { get; set; }
        public object Value { get; set; }
        public string Unit { get; set; }
        public string VisualText { get; set; }
        public string UserFullName { get; set; }
        public string Computer { get; set; }
    }

    /// <summary>
    /// An alarm: active until it has a cleared time, unacknowledged until it has an acknowledged time.
    /// </summary>
    public class RuntimeAlarm : RuntimeEvent, IAlarm
    {
        public string TimeCleared { get; set; }
        public string TimeAcknowledged { get; set; }
        public string Comment { get; set; }
    }
}
