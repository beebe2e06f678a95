/*
 * Turns every IControllerEventSink notification into one line on the TextWriter given to the
 * constructor, and holds two formatting helpers that both the sink methods and Program use. Id
 * takes the first of ElementId, ScreenId and FrameId that is set and falls back to the type name.
 * Text renders any value and recurses into collections, so a list of elements or messages prints
 * as one bracketed line.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Scada.WebEngine.Data;
using Scada.WebEngine.Data.InstanceModel;
using Scada.WebEngine.Data.ScadaAPI;
using Scada.WebEngine.WebLogic;
using Scada.WebEngine.WebLogic.Controllers;

namespace Scada.WebEngine.Example
{
    /// <summary>
    /// The push channel to the browser: prints each notification as one line.
    /// </summary>
    public class ConsoleEventSink : IControllerEventSink
    {
        private readonly TextWriter _writer;

        public ConsoleEventSink(TextWriter writer)
        {
            _writer = writer;
        }

        public void OnElementPropertyChanged(ISession session, PropertyObject propertyObject, string propertyName)
        {
            // The changed property is read back from the object by name rather than passed in, so
            // the line shows the value the object holds when the notification arrives.
            _writer.WriteLine("changed {0} {1} = {2}", Id(propertyObject), propertyName, Text(propertyObject.GetProperty<object>(propertyName, null)));
        }

        public void OnElementLoaded(ISession session, PropertyObject propertyObject)
        {
            var elements = propertyObject.GetProperty<IEnumerable>("Elements", null);
            // When the Elements property is null the line ends after the id; otherwise the list
            // goes through Text, which prints each PropertyObject in it as its id.
            _writer.WriteLine("loaded {0}{1}", Id(propertyObject), elements == null ? "" : ": " + Text(elements));
        }

        public void OnElementUnloading(ISession session, PropertyObject propertyObject)
        {
            _writer.WriteLine("unloading {0}", Id(propertyObject));
        }

        public void OnMessagesAdded(ISession session, string screenId, IEnumerable<IEventMessage> eventMessages, int totalCount)
        {
            _writer.WriteLine("messages added {0} ({1} in all): {2}", screenId, totalCount, Text(eventMessages));
        }

        public void OnMessagesInserted(ISession session, string screenId, int startIndex, IEnumerable<IEventMessage> eventMessages, int totalCount)
        {
            _writer.WriteLine("messages inserted {0} at {1} ({2} in all): {3}", screenId, startIndex, totalCount, Text(eventMessages));
        }

        public void OnMessagesUpdated(ISession session, string screenId, IDictionary<int, IEventMessage> eventMessages, int totalCount)
        {
            // Only the dictionary's values are printed; its int keys are left out of the line.
            _writer.WriteLine("messages updated {0} ({1} in all): {2}", screenId, totalCount, Text(eventMessages.Values));
        }

        public void OnMessagesRemoved(ISession session, string screenId, int startIndex, int count, int totalCount)
        {
            _writer.WriteLine("messages removed {0} from {1}, {2} ({3} in all)", screenId, startIndex, count, totalCount);
        }

        public void OpenUrlInNewContext(ISession session, string url)
        {
            _writer.WriteLine("open url {0}", url);
        }

        /// <summary>
        /// The element id of an element or column, else the screen or frame id.
        /// </summary>
        public static string Id(PropertyObject propertyObject)
        {
            // The ?? chain stops at the first non-null id, so an object carrying both an ElementId
            // and a ScreenId prints the ElementId; GetType().Name keeps the result from ever being
            // null.
            return propertyObject.GetProperty<string>("ElementId", null)
                ?? propertyObject.GetProperty<string>("ScreenId", null)
                ?? propertyObject.GetProperty<string>("FrameId", null)
                ?? propertyObject.GetType().Name;
        }

        public static string Text(object value)
        {
            // Cases are tried from top to bottom, so string must come before IEnumerable, or a
            // string would print as a bracketed list of its characters. The default case formats
            // with the invariant culture, so 42.5 prints as 42.5 whatever the machine's culture
            // is.
            switch (value)
            {
                case null: return "null";
                case string text: return text;
                case ColorInstance color: return string.Format(CultureInfo.InvariantCulture, "{0} ({1})", color.Color, color.Opacity);
                case ColumnInstance column: return column.Title;
                case FontInstance font: return string.Format(CultureInfo.InvariantCulture, "{0} {1}", font.GetProperty<string>("FontFamily"), font.GetProperty<double>("FontSize"));
                case IEventMessage message: return string.Format("{0} {1} {2}", message.TimeReceived, message.Variable, message.VisualText);
                case PropertyObject propertyObject: return Id(propertyObject);
                case IEnumerable items: return "[" + string.Join(", ", items.Cast<object>().Select(Text)) + "]";
                default: return string.Format(CultureInfo.InvariantCulture, "{0}", value);
            }
        }
    }
}
