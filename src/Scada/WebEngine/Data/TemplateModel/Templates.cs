/*
 * Declares the template side of the data model: each class keeps its values in the PropertyObject
 * store, keyed by nameof, so the stored key always matches the property's name. Getters read
 * through GetProperty, most with a fallback value, and setters write through SetPropertyValue.
 * Limits is the one list, read-only through GetListValues. ColorRefTemplate.Clone makes a variant
 * of a colour that keeps its palette index and fixed colour but takes a new opacity and automatic
 * colour.
 */
using System.Collections.Generic;
using Scada.WebEngine.WebLogic;

namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// A part of the project as the designer saved it.
    /// </summary>
    public interface ITemplate
    {
        /// <summary>
        /// Form without a fallback; DataModelTests shows a PropertyObject throwing
        /// KeyNotFoundException for a name it does not hold.
        /// </summary>
        T GetProperty<T>(string propertyName);
        /// <summary>
        /// The typed properties below pass their fallback here, for example 1 for Opacity, None for
        /// AutomaticColor and 0 for FontIndex.
        /// </summary>
        T GetProperty<T>(string propertyName, T defaultValue);
    }

    /// <summary>
    /// Template of a screen element, identified by ElementId.
    /// </summary>
    public interface IElementTemplate : ITemplate
    {
        string ElementId { get; }
        /// <summary>
        /// Lookup that also checks the stored type: in DataModelTests a Width set as an int answers
        /// false when asked for a double, while Height answers true.
        /// </summary>
        bool TryGetPropertyWithType<T>(string propertyName, out T value);
    }

    /// <summary>
    /// A colour: an index into the current palette or a fixed colour, lightened or darkened as asked.
    /// </summary>
    public class ColorRefTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Nullable, so an unset index reads as null rather than as 0, which would be a real
        /// palette entry.
        /// </summary>
        public int? PaletteIndex { get => GetProperty<int?>(nameof(PaletteIndex), null); set => SetPropertyValue(nameof(PaletteIndex), value); }
        public string Color { get => GetProperty<string>(nameof(Color), null); set => SetPropertyValue(nameof(Color), value); }
        /// <summary>
        /// Reads as 1 when unset.
        /// </summary>
        public double Opacity { get => GetProperty(nameof(Opacity), 1d); set => SetPropertyValue(nameof(Opacity), value); }
        public AutomaticColorTypes AutomaticColor { get => GetProperty(nameof(AutomaticColor), AutomaticColorTypes.None); set => SetPropertyValue(nameof(AutomaticColor), value); }

        /// <summary>
        /// Only PaletteIndex and Color are copied; opacity and automatic colour come from the
        /// arguments, so this instance stays unchanged.
        /// </summary>
        public ColorRefTemplate Clone(double opacity, AutomaticColorTypes automaticColor)
        {
            return new ColorRefTemplate { PaletteIndex = PaletteIndex, Color = Color, Opacity = opacity, AutomaticColor = automaticColor };
        }
    }

    /// <summary>
    /// A font given by its own values.
    /// </summary>
    public class FontBaseTemplate : PropertyObject, ITemplate
    {
    }

    /// <summary>
    /// A font given by its index in the current font list.
    /// </summary>
    public class FontRefTemplate : FontBaseTemplate
    {
        /// <summary>
        /// Unset reads as index 0.
        /// </summary>
        public int FontIndex { get => GetProperty(nameof(FontIndex), 0); set => SetPropertyValue(nameof(FontIndex), value); }
    }

    public class VarBindingTemplate : PropertyObject, ITemplate
    {
        public string ProjectVar { get => GetProperty<string>(nameof(ProjectVar), null); set => SetPropertyValue(nameof(ProjectVar), value); }
    }

    /// <summary>
    /// Holds a project function by name; the class name is used as it stands.
    /// </summary>
    public class DynEleFktTemplate : PropertyObject, ITemplate
    {
        public string ProjectFunction { get => GetProperty<string>(nameof(ProjectFunction), null); set => SetPropertyValue(nameof(ProjectFunction), value); }
    }

    /// <summary>
    /// Declares no properties of its own; any values live only in the inherited store.
    /// </summary>
    public class StateTemplate : PropertyObject, ITemplate
    {
    }

    public class LimitTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Reads as 0 and false when unset.
        /// </summary>
        public double LimitValue { get => GetProperty(nameof(LimitValue), 0d); set => SetPropertyValue(nameof(LimitValue), value); }
        public bool IsMax { get => GetProperty(nameof(IsMax), false); set => SetPropertyValue(nameof(IsMax), value); }
        /// <summary>
        /// Null when the limit sets no colour.
        /// </summary>
        public ColorRefTemplate Color { get => GetProperty<ColorRefTemplate>(nameof(Color), null); set => SetPropertyValue(nameof(Color), value); }
        public bool Blinking { get => GetProperty(nameof(Blinking), false); set => SetPropertyValue(nameof(Blinking), value); }
        public string Text { get => GetProperty<string>(nameof(Text), null); set => SetPropertyValue(nameof(Text), value); }
        public bool Invisible { get => GetProperty(nameof(Invisible), false); set => SetPropertyValue(nameof(Invisible), value); }
    }

    public class VariableTemplate : PropertyObject, ITemplate
    {
        public string Name { get => GetProperty<string>(nameof(Name), null); set => SetPropertyValue(nameof(Name), value); }
        public int TypeID { get => GetProperty(nameof(TypeID), 0); set => SetPropertyValue(nameof(TypeID), value); }
        /// <summary>
        /// No setter: entries are read as a list through GetListValues, not assigned as one value.
        /// </summary>
        public IEnumerable<LimitTemplate> Limits => GetListValues<LimitTemplate>(nameof(Limits));
        public string Unit { get => GetProperty<string>(nameof(Unit), null); set => SetPropertyValue(nameof(Unit), value); }
        public string Recourceslabel { get => GetProperty<string>(nameof(Recourceslabel), null); set => SetPropertyValue(nameof(Recourceslabel), value); }
        public string Tagname { get => GetProperty<string>(nameof(Tagname), null); set => SetPropertyValue(nameof(Tagname), value); }
        /// <summary>
        /// The nullable members from here to StringLength read as null when unset, so "not given"
        /// stays distinct from 0 or false.
        /// </summary>
        public int? Digits { get => GetProperty<int?>(nameof(Digits), null); set => SetPropertyValue(nameof(Digits), value); }
        public bool? InOut { get => GetProperty<bool?>(nameof(InOut), null); set => SetPropertyValue(nameof(InOut), value); }
        public double? RangeMin { get => GetProperty<double?>(nameof(RangeMin), null); set => SetPropertyValue(nameof(RangeMin), value); }
        public double? RangeMax { get => GetProperty<double?>(nameof(RangeMax), null); set => SetPropertyValue(nameof(RangeMax), value); }
        public double? ValueMin { get => GetProperty<double?>(nameof(ValueMin), null); set => SetPropertyValue(nameof(ValueMin), value); }
        public double? ValueMax { get => GetProperty<double?>(nameof(ValueMax), null); set => SetPropertyValue(nameof(ValueMax), value); }
        public int? StringLength { get => GetProperty<int?>(nameof(StringLength), null); set => SetPropertyValue(nameof(StringLength), value); }
    }

    public class VariableTypeTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Falls back to SetPointDataType.Number when unset.
        /// </summary>
        public SetPointDataType Datatype { get => GetProperty(nameof(Datatype), SetPointDataType.Number); set => SetPropertyValue(nameof(Datatype), value); }
    }

    /// <summary>
    /// A script: the names of the functions it runs, separated by ';'.
    /// </summary>
    public class ScriptTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Falls back to string.Empty rather than null, so callers can split the text on ';'
        /// without a null check.
        /// </summary>
        public string Functions { get => GetProperty(nameof(Functions), string.Empty); set => SetPropertyValue(nameof(Functions), value); }
    }

    public class SubstituteTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Source and Destination both read as null when unset.
        /// </summary>
        public string Source { get => GetProperty<string>(nameof(Source), null); set => SetPropertyValue(nameof(Source), value); }
        public string Destination { get => GetProperty<string>(nameof(Destination), null); set => SetPropertyValue(nameof(Destination), value); }
    }
}
