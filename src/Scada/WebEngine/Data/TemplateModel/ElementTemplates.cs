/*
 * Screen element templates built on the PropertyObject bag. An abstract base stores the element
 * id, the system visible and enabled flags and the ElementTypes value, and each concrete class
 * passes its own ElementTypes member to that base. Every accessor reads and writes a bag entry
 * named after the property. An entry therefore exists only once it has been assigned, and a getter
 * with a default returns that default only while the entry is missing. Only
 * DynamicTextElementTemplate and NumericalValueElementTemplate add properties, and those are
 * assigned lazily.
 */
namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// An element of a screen. Id and system flags come first, so that they are read before the
    /// bindings when the element is walked.
    /// </summary>
    public abstract class ElementTemplate : PropertyObject, IElementTemplate
    {
        /// <summary>
        /// The base constructor runs before any subclass code, and the subclasses here assign
        /// nothing in their constructors. These four entries therefore take the first positions of
        /// Properties in every class here, in the order written below.
        /// </summary>
        protected ElementTemplate(ElementTypes elementTypeId)
        {
            // Assigning null still creates the entry: SetPropertyValue adds an empty simple value,
            // finds it already equal to null and reports no change. HasProperty("ElementId") is
            // therefore true from the start.
            ElementId = null;
            IsSystemVisible = true;
            IsSystemEnabled = true;
            ElementTypeId = elementTypeId;
        }

        public string ElementId { get => GetProperty<string>(nameof(ElementId), null); set => SetPropertyValue(nameof(ElementId), value); }
        /// <summary>
        /// The default true applies only when the entry is missing. A stored null would convert to
        /// default(bool), which is false. The constructor stores true, so a new element reads true.
        /// </summary>
        public bool IsSystemVisible { get => GetProperty(nameof(IsSystemVisible), true); set => SetPropertyValue(nameof(IsSystemVisible), value); }
        public bool IsSystemEnabled { get => GetProperty(nameof(IsSystemEnabled), true); set => SetPropertyValue(nameof(IsSystemEnabled), value); }
        /// <summary>
        /// No default is given, so a missing entry would throw KeyNotFoundException. The
        /// constructor always stores the value, and the private setter gives outside code no way to
        /// replace it. The stored enum matches T and is returned as is.
        /// </summary>
        public ElementTypes ElementTypeId { get => GetProperty<ElementTypes>(nameof(ElementTypeId)); private set => SetPropertyValue(nameof(ElementTypeId), value); }
    }

    public class StaticTextElementTemplate : ElementTemplate
    {
        /// <summary>
        /// Each concrete class only forwards its ElementTypes member, which is all that fixes the
        /// value ElementTypeId reports for that class.
        /// </summary>
        public StaticTextElementTemplate() : base(ElementTypes.StaticText) { }
    }

    public class ArcOfCircleElementTemplate : ElementTemplate
    {
        public ArcOfCircleElementTemplate() : base(ElementTypes.ArcOfCircle) { }
    }

    public class BarGraphElementTemplate : ElementTemplate
    {
        public BarGraphElementTemplate() : base(ElementTypes.BarGraph) { }
    }

    public class ButtonElementTemplate : ElementTemplate
    {
        public ButtonElementTemplate() : base(ElementTypes.Button) { }
    }

    public class CircleElementTemplate : ElementTemplate
    {
        public CircleElementTemplate() : base(ElementTypes.Circle) { }
    }

    public class ClockElementTemplate : ElementTemplate
    {
        public ClockElementTemplate() : base(ElementTypes.Clock) { }
    }

    public class CombinedElementTemplate : ElementTemplate
    {
        public CombinedElementTemplate() : base(ElementTypes.Combined) { }
    }

    public class DynamicTextElementTemplate : ElementTemplate
    {
        public DynamicTextElementTemplate() : base(ElementTypes.DynamicText) { }

        /// <summary>
        /// These entries are not stored until first assigned. A fresh dynamic text element has no
        /// TextSource entry and reads TextSources.DynamicText. Once TextSources.VariableValue is
        /// assigned, the entry appears after ElementTypeId.
        /// </summary>
        public TextSources TextSource { get => GetProperty(nameof(TextSource), TextSources.DynamicText); set => SetPropertyValue(nameof(TextSource), value); }
        public string DynText { get => GetProperty<string>(nameof(DynText), null); set => SetPropertyValue(nameof(DynText), value); }
        public bool LimitColor { get => GetProperty(nameof(LimitColor), false); set => SetPropertyValue(nameof(LimitColor), value); }
        /// <summary>
        /// A stored ColorRefTemplate is returned as is, and a missing or null entry gives null. A
        /// value of any other type would be handed to Convert.ChangeType.
        /// </summary>
        public ColorRefTemplate TextColor { get => GetProperty<ColorRefTemplate>(nameof(TextColor), null); set => SetPropertyValue(nameof(TextColor), value); }
        public bool IsSetValue { get => GetProperty(nameof(IsSetValue), false); set => SetPropertyValue(nameof(IsSetValue), value); }
        public bool TranslateText { get => GetProperty(nameof(TranslateText), false); set => SetPropertyValue(nameof(TranslateText), value); }
    }

    public class LineElementTemplate : ElementTemplate
    {
        public LineElementTemplate() : base(ElementTypes.Line) { }
    }

    public class NumericalValueElementTemplate : ElementTemplate
    {
        public NumericalValueElementTemplate() : base(ElementTypes.NumericalValue) { }

        /// <summary>
        /// LimitColor, TextColor and IsSetValue use the same entry names and defaults as on
        /// DynamicTextElementTemplate, so both classes store them under identical keys.
        /// </summary>
        public bool LimitColor { get => GetProperty(nameof(LimitColor), false); set => SetPropertyValue(nameof(LimitColor), value); }
        public ColorRefTemplate TextColor { get => GetProperty<ColorRefTemplate>(nameof(TextColor), null); set => SetPropertyValue(nameof(TextColor), value); }
        /// <summary>
        /// Percentage and Absolute are separate entries: setting one leaves the other untouched,
        /// and both read false until assigned.
        /// </summary>
        public bool Percentage { get => GetProperty(nameof(Percentage), false); set => SetPropertyValue(nameof(Percentage), value); }
        public bool Absolute { get => GetProperty(nameof(Absolute), false); set => SetPropertyValue(nameof(Absolute), value); }
        public bool IsSetValue { get => GetProperty(nameof(IsSetValue), false); set => SetPropertyValue(nameof(IsSetValue), value); }
        public bool ShowUnit { get => GetProperty(nameof(ShowUnit), false); set => SetPropertyValue(nameof(ShowUnit), value); }
    }

    public class PipeElementTemplate : ElementTemplate
    {
        public PipeElementTemplate() : base(ElementTypes.Pipe) { }
    }

    public class PolygonElementTemplate : ElementTemplate
    {
        public PolygonElementTemplate() : base(ElementTypes.Polygon) { }
    }

    public class PolylineElementTemplate : ElementTemplate
    {
        public PolylineElementTemplate() : base(ElementTypes.Polyline) { }
    }

    public class RectangleElementTemplate : ElementTemplate
    {
        public RectangleElementTemplate() : base(ElementTypes.Rectangle) { }
    }

    public class SegOfCircleElementTemplate : ElementTemplate
    {
        public SegOfCircleElementTemplate() : base(ElementTypes.SegOfCircle) { }
    }

    public class EmbeddedElementTemplate : ElementTemplate
    {
        public EmbeddedElementTemplate() : base(ElementTypes.Embedded) { }
    }

    public class UniversalSliderElementTemplate : ElementTemplate
    {
        public UniversalSliderElementTemplate() : base(ElementTypes.UniversalSlider) { }
    }

    public class TextBoxElementTemplate : ElementTemplate
    {
        public TextBoxElementTemplate() : base(ElementTypes.TextBox) { }
    }

    public class PasswordBoxElementTemplate : ElementTemplate
    {
        public PasswordBoxElementTemplate() : base(ElementTypes.PasswordBox) { }
    }

    public class ListControlElementTemplate : ElementTemplate
    {
        public ListControlElementTemplate() : base(ElementTypes.ListControl) { }
    }

    public class HtmlControlElementTemplate : ElementTemplate
    {
        public HtmlControlElementTemplate() : base(ElementTypes.HtmlControl) { }
    }
}
