using System;
using System.Collections.Generic;

namespace Scada.WebEngine.Data.InstanceModel
{
    /// <summary>
    /// A property that holds one value, as opposed to a list.
    /// </summary>
    public interface ISimpleValueProperty
    {
        object Value { get; }
    }

    /// <summary>
    /// A live object that the browser shows.
    /// </summary>
    public interface IInstance
    {
        IReadOnlyDictionary<string, object> Properties { get; }
        bool HasProperty(string propertyName);
        T GetProperty<T>(string propertyName, T defaultValue);
        void SetPropertyValue<T>(string propertyName, T value);
        bool TryGetPropertyWithType<T>(string propertyName, out T value);
        void AddPropertyListValue<T>(string propertyName, T value);
    }

    public interface IElementInstance : IInstance
    {
        string ElementId { get; }
        ElementState State { get; set; }
        ElementFlags Flags { get; set; }
        bool IsVisible { set; }
        void SetPropertyArray<T>(string propertyName, T[] values);
    }

    public interface IFontInstance : IInstance
    {
    }

    /// <summary>
    /// Authenticated is ReadOnlyAuthenticated: the value bindings test the one that the variable
    /// controller sets.
    /// </summary>
    public enum ElementState
    {
        ReadOnlyNoAuthentication,
        ReadOnlyAuthenticated,
        Authenticated = ReadOnlyAuthenticated,
        LoginFormFrame,
        RegisteredForLoggedInUser,
        Available
    }

    [Flags]
    public enum ElementFlags
    {
        None = 0,
        Writable = 1,
        Editable = 2
    }

    /// <summary>
    /// Base of the instances; every change of a value goes to the handler.
    /// </summary>
    public abstract class Instance : PropertyObject, IInstance
    {
        protected Instance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }

        public IFontInstance Font => GetProperty<IFontInstance>(nameof(Font), null);
    }

    /// <summary>
    /// Base of the element instances, with the properties that every element has.
    /// </summary>
    public abstract class ElementInstance : Instance, IElementInstance
    {
        protected ElementInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler, params string[] propertyNames)
            : base(propertyObjectChangedHandler)
        {
            DeclareProperty<string>(nameof(ElementId), null);
            DeclareProperty("X", 0d);
            DeclareProperty("Y", 0d);
            DeclareProperty<object>("Width", null);
            DeclareProperty<object>("Height", null);
            DeclareProperty(nameof(IsVisible), true);
            DeclareProperty("IsEnabled", true);
            DeclareProperty(nameof(State), ElementState.ReadOnlyNoAuthentication);
            DeclareProperty(nameof(Flags), ElementFlags.None);
            foreach (var propertyName in propertyNames)
                DeclareProperty<object>(propertyName, null);
        }

        public string ElementId => GetProperty<string>(nameof(ElementId), null);
        public bool IsVisible { get => GetProperty(nameof(IsVisible), true); set => SetPropertyValue(nameof(IsVisible), value); }
        public ElementState State { get => GetProperty(nameof(State), ElementState.ReadOnlyNoAuthentication); set => SetPropertyValue(nameof(State), value); }
        public ElementFlags Flags { get => GetProperty(nameof(Flags), ElementFlags.None); set => SetPropertyValue(nameof(Flags), value); }
    }

    /// <summary>
    /// A colour as the browser draws it.
    /// </summary>
    public class ColorInstance : Instance
    {
        public ColorInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
        }

        public string Color { get => GetProperty<string>(nameof(Color), null); set => SetPropertyValue(nameof(Color), value); }
        public double Opacity { get => GetProperty(nameof(Opacity), 1d); set => SetPropertyValue(nameof(Opacity), value); }
    }

    /// <summary>
    /// A font as the browser draws it.
    /// </summary>
    public class FontInstance : Instance, IFontInstance
    {
        public FontInstance(IPropertyObjectChangedHandler propertyObjectChangedHandler)
            : base(propertyObjectChangedHandler)
        {
            DeclareProperty<string>("FontFamily", null);
            DeclareProperty("FontSize", 0d);
            DeclareProperty("Bold", false);
            DeclareProperty("Italic", false);
        }
    }
}
