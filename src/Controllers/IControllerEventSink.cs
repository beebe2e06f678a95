/*
 * Declares two sinks for controller notifications. The public one takes a session in every call
 * and covers element property changes, element load and unload, four kinds of change to a screen's
 * event-message list, and opening a URL in a new context. The internal one drops the session, adds
 * a read-write switch for change events, and inherits the property-change handler interface.
 */
using Scada.Common;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using System.Collections.Generic;

namespace Scada.WebEngine.WebLogic.Controllers
{
    public interface IControllerEventSink
    {
        void OnElementPropertyChanged(ISession session, PropertyObject propertyObject, string propertyName);
        void OnElementLoaded(ISession session, PropertyObject propertyObject);
        void OnElementUnloading(ISession session, PropertyObject propertyObject);

        // Event Messages
        void OnMessagesAdded(ISession session, string screenId, IEnumerable<IEventMessage> eventMessages,
            int totalCount);
        void OnMessagesInserted(ISession session, string screenId, int startIndex, IEnumerable<IEventMessage> eventMessages,
            int totalCount);
        void OnMessagesUpdated(ISession session, string screenId, IDictionary<int, IEventMessage> eventMessages,
            int totalCount);
        /// <summary>
        /// Unlike the other three message callbacks, removal passes only a start index and a count,
        /// with no message objects.
        /// </summary>
        void OnMessagesRemoved(ISession session, string screenId, int startIndex, int count, int totalCount);

        void OpenUrlInNewContext(ISession session, string url);
    }

    internal interface IControllerBaseEventSink : IPropertyObjectChangedHandler
    {
        bool IsChangedEventEnabled { get; set; }

        void OnElementLoaded(PropertyObject propertyObject);
        void OnElementUnloading(PropertyObject propertyObject);
    }
}
