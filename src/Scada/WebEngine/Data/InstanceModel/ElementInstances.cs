/*
 * Defines one instance class per element kind that the browser shows. Each kind adds its own value
 * properties to the common element set declared by ElementInstance, by passing their names to the
 * base constructor; the base declares each of them as an object property starting at null. Kinds
 * that pass no names have only the common set. The combined element also declares a list named
 * Elements, and the HTML control gives its URL a typed accessor. StateInstance derives from
 * Instance directly and carries none of the element properties.
 */
namespace Scada.WebEngine.Data.InstanceModel
{
    public class StaticTextElementInstance : ElementInstance
    {
        /// <summary>
        /// The names passed after the handler become untyped properties starting at null; here the
        /// only one is Text.
        /// </summary>
        public StaticTextElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Text")
        {
        }
    }

    public class ArcOfCircleElementInstance : ElementInstance
    {
        /// <summary>
        /// Passing no names leaves only the common element properties. The circle, clock, line,
        /// pipe, polygon, polyline, rectangle, segment and embedded kinds below do the same.
        /// </summary>
        public ArcOfCircleElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class BarGraphElementInstance : ElementInstance
    {
        public BarGraphElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value")
        {
        }
    }

    public class ButtonElementInstance : ElementInstance
    {
        /// <summary>
        /// Declares three extra object properties, in the order listed, after the common ones.
        /// </summary>
        public ButtonElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Text", "ExecFunctionName", "OpenUrlInNewContext")
        {
        }
    }

    public class CircleElementInstance : ElementInstance
    {
        public CircleElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class ClockElementInstance : ElementInstance
    {
        public ClockElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class CombinedElementInstance : ElementInstance
    {
        public CombinedElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            // Runs after the base constructor, so the Elements list is added beside the common
            // element properties, under the same name ScreenInstance uses for its elements.
            DeclareList("Elements");
        }
    }

    public class DynamicTextElementInstance : ElementInstance
    {
        public DynamicTextElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value", "IsSetValueEnabled", "TextBlinking")
        {
        }
    }

    public class LineElementInstance : ElementInstance
    {
        public LineElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class NumericalValueElementInstance : ElementInstance
    {
        /// <summary>
        /// Uses the same names as the dynamic text plus UnitValue, all declared as untyped
        /// properties starting at null.
        /// </summary>
        public NumericalValueElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value", "UnitValue", "IsSetValueEnabled", "TextBlinking")
        {
        }
    }

    public class PipeElementInstance : ElementInstance
    {
        public PipeElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class PolygonElementInstance : ElementInstance
    {
        public PolygonElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class PolylineElementInstance : ElementInstance
    {
        public PolylineElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class RectangleElementInstance : ElementInstance
    {
        public RectangleElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class SegOfCircleElementInstance : ElementInstance
    {
        public SegOfCircleElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class EmbeddedElementInstance : ElementInstance
    {
        public EmbeddedElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }

    public class UniversalSliderElementInstance : ElementInstance
    {
        /// <summary>
        /// The slider, text box and password box each add only Value, and its type is left open as
        /// object.
        /// </summary>
        public UniversalSliderElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value")
        {
        }
    }

    public class TextBoxElementInstance : ElementInstance
    {
        public TextBoxElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value")
        {
        }
    }

    public class PasswordBoxElementInstance : ElementInstance
    {
        public PasswordBoxElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Value")
        {
        }
    }

    public class ListControlElementInstance : ElementInstance
    {
        /// <summary>
        /// Columns is an untyped property starting at null here, not a declared list as in the
        /// combined element.
        /// </summary>
        public ListControlElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "Columns")
        {
        }
    }

    public class HtmlControlElementInstance : ElementInstance
    {
        /// <summary>
        /// URLBrowse is declared through the base as an object property, while the accessor below
        /// reads and writes it as a string.
        /// </summary>
        public HtmlControlElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler, "URLBrowse")
        {
        }

        /// <summary>
        /// Reads the value as a string with null as the fallback; setting it goes through
        /// SetPropertyValue like the other accessors.
        /// </summary>
        public string URLBrowse { get => GetProperty<string>(nameof(URLBrowse), null); set => SetPropertyValue(nameof(URLBrowse), value); }
    }

    /// <summary>
    /// One visual state of an element.
    /// </summary>
    public class StateInstance : Instance
    {
        /// <summary>
        /// Derives from Instance rather than ElementInstance, so a state declares none of the
        /// element properties such as ElementId or State.
        /// </summary>
        public StateInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }
    }
}
