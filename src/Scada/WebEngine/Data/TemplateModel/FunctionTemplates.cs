/*
 * Function templates and the data objects they carry, all stored as named entries in the
 * PropertyObject bag. FunctionTemplate holds the name, the FunctionTemplateTypes value and a flag.
 * Each subclass sets TypeID in its constructor and adds the properties its function type needs,
 * such as a frame name, palette, URL, screen switch or value to set. The switch-screen and
 * set-value functions hold ScreenSwitchTemplate and SetValuesTemplate objects as property values
 * and read them back by type.
 */
using System.Collections.Generic;

namespace Scada.WebEngine.Data.TemplateModel
{
    /// <summary>
    /// A project function; its type picks the code that runs it.
    /// </summary>
    public class FunctionTemplate : PropertyObject, ITemplate
    {
        /// <summary>
        /// Name reads null until assigned. FunctionTemplate declares no constructor, so a plain
        /// instance starts with an empty bag.
        /// </summary>
        public string Name { get => GetProperty<string>(nameof(Name), null); set => SetPropertyValue(nameof(Name), value); }
        /// <summary>
        /// TypeID has no default, so reading it before any assignment throws KeyNotFoundException.
        /// The subclasses assign it in their constructors, which puts it first in their bag and
        /// keeps it readable.
        /// </summary>
        public FunctionTemplateTypes TypeID { get => GetProperty<FunctionTemplateTypes>(nameof(TypeID)); set => SetPropertyValue(nameof(TypeID), value); }
        public bool IsUrlStartWeb { get => GetProperty(nameof(IsUrlStartWeb), false); set => SetPropertyValue(nameof(IsUrlStartWeb), value); }
    }

    public class CloseFrameFunctionTemplate : FunctionTemplate
    {
        /// <summary>
        /// Each subclass constructor fixes TypeID to its own member, here CloseFrameFilter. The
        /// public setter can still replace it afterwards.
        /// </summary>
        public CloseFrameFunctionTemplate() { TypeID = FunctionTemplateTypes.CloseFrameFilter; }

        public string FrameName { get => GetProperty<string>(nameof(FrameName), null); set => SetPropertyValue(nameof(FrameName), value); }
    }

    public class SwitchColorPaletteFunctionTemplate : FunctionTemplate
    {
        public SwitchColorPaletteFunctionTemplate() { TypeID = FunctionTemplateTypes.ColorSchemeSwitchFilter; }

        public string PaletteName { get => GetProperty<string>(nameof(PaletteName), null); set => SetPropertyValue(nameof(PaletteName), value); }
    }

    public class SwitchLanguageFunctionTemplate : FunctionTemplate
    {
        public SwitchLanguageFunctionTemplate() { TypeID = FunctionTemplateTypes.LanguageSwitchFilter; }

        public string FontList { get => GetProperty<string>(nameof(FontList), null); set => SetPropertyValue(nameof(FontList), value); }
        public string FileName { get => GetProperty<string>(nameof(FileName), null); set => SetPropertyValue(nameof(FileName), value); }
    }

    public class OpenUrlInNewContextFunctionTemplate : FunctionTemplate
    {
        public OpenUrlInNewContextFunctionTemplate() { TypeID = FunctionTemplateTypes.OpenUrlInNewContextFilter; }

        public string Url { get => GetProperty<string>(nameof(Url), null); set => SetPropertyValue(nameof(Url), value); }
    }

    public class SwitchScreenFunctionTemplate : FunctionTemplate
    {
        public SwitchScreenFunctionTemplate() { TypeID = FunctionTemplateTypes.OpenScreenFilter; }

        /// <summary>
        /// A stored ScreenSwitchTemplate is returned by reference, and a missing or null entry
        /// yields null.
        /// </summary>
        public ScreenSwitchTemplate ScreenSwitch { get => GetProperty<ScreenSwitchTemplate>(nameof(ScreenSwitch), null); set => SetPropertyValue(nameof(ScreenSwitch), value); }
    }

    /// <summary>
    /// The screen to open, with its filter and the substitutions of its variable and function names
    /// (list properties "SubstiVarSources" and "SubstiFktSources").
    /// </summary>
    public class ScreenSwitchTemplate : PropertyObject, ITemplate
    {
        public string Picture { get => GetProperty<string>(nameof(Picture), null); set => SetPropertyValue(nameof(Picture), value); }
        public ScreenFilterTemplate ScreenFilter { get => GetProperty<ScreenFilterTemplate>(nameof(ScreenFilter), null); set => SetPropertyValue(nameof(ScreenFilter), value); }
        public bool CaseSensitive { get => GetProperty(nameof(CaseSensitive), false); set => SetPropertyValue(nameof(CaseSensitive), value); }
        /// <summary>
        /// Both lists are read-only here. Until AddPropertyListValue or SetPropertyArray creates
        /// them they are missing and read as an empty sequence. Cast is lazy over the live list, so
        /// each enumeration sees the current items, and an item that is not a SubstituteTemplate
        /// throws InvalidCastException when it is reached.
        /// </summary>
        public IEnumerable<SubstituteTemplate> SubstiVarSources => GetListValues<SubstituteTemplate>(nameof(SubstiVarSources));
        public IEnumerable<SubstituteTemplate> SubstiFktSources => GetListValues<SubstituteTemplate>(nameof(SubstiFktSources));
    }

    public class SetValueFunctionTemplate : FunctionTemplate
    {
        public SetValueFunctionTemplate() { TypeID = FunctionTemplateTypes.SetValueFilter; }

        public SetValuesTemplate SetValues { get => GetProperty<SetValuesTemplate>(nameof(SetValues), null); set => SetPropertyValue(nameof(SetValues), value); }
    }

    public class SetValuesTemplate : PropertyObject, ITemplate
    {
        public string Variable { get => GetProperty<string>(nameof(Variable), null); set => SetPropertyValue(nameof(Variable), value); }
        /// <summary>
        /// NumValue reads 0 until assigned. A stored string such as "2.5" converts through the
        /// invariant culture to 2.5, whatever the server culture.
        /// </summary>
        public double NumValue { get => GetProperty(nameof(NumValue), 0d); set => SetPropertyValue(nameof(NumValue), value); }
        public string StrValue { get => GetProperty<string>(nameof(StrValue), null); set => SetPropertyValue(nameof(StrValue), value); }
    }
}
