using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Scada.WebEngine.Data.InstanceModel;

namespace Scada.WebEngine.Data
{
    /// <summary>
    /// Receives the change of a property of a property object.
    /// </summary>
    public interface IPropertyObjectChangedHandler
    {
        void OnElementPropertyChanged(PropertyObject propertyObject, string propertyName);
    }

    /// <summary>
    /// A named, ordered bag of properties; templates and instances both derive from it. A property
    /// holds either one simple value or a list of values.
    /// </summary>
    public abstract class PropertyObject
    {
        private readonly IPropertyObjectChangedHandler _propertyObjectChangedHandler;
        private readonly OrderedDictionary<string, object> _properties = new OrderedDictionary<string, object>();

        /// <param name="propertyObjectChangedHandler">Told of every changed value; may be null.</param>
        protected PropertyObject(IPropertyObjectChangedHandler propertyObjectChangedHandler = null)
        {
            _propertyObjectChangedHandler = propertyObjectChangedHandler;
        }

        /// <summary>
        /// The properties in the order they were added: an <see cref="ISimpleValueProperty"/> or a list.
        /// </summary>
        public IReadOnlyDictionary<string, object> Properties
        {
            get { return _properties; }
        }

        public bool HasProperty(string propertyName)
        {
            return _properties.ContainsKey(propertyName);
        }

        public T GetProperty<T>(string propertyName)
        {
            if (!_properties.TryGetValue(propertyName, out var property))
                throw new KeyNotFoundException(string.Format("Property '{0}' does not exist", propertyName));
            return ConvertValue<T>(ValueOf(property));
        }

        public T GetProperty<T>(string propertyName, T defaultValue)
        {
            return _properties.TryGetValue(propertyName, out var property) ? ConvertValue<T>(ValueOf(property)) : defaultValue;
        }

        public bool TryGetPropertyWithType<T>(string propertyName, out T value)
        {
            if (_properties.TryGetValue(propertyName, out var property) && ValueOf(property) is T typedValue)
            {
                value = typedValue;
                return true;
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// Sets a simple value, adding the property when it is missing.
        /// </summary>
        public void SetPropertyValue<T>(string propertyName, T value)
        {
            if (!(_properties.TryGetValue(propertyName, out var property) && property is SimpleValueProperty simpleValue))
                _properties[propertyName] = simpleValue = new SimpleValueProperty();

            if (!Equals(simpleValue.Value, value))
            {
                simpleValue.Value = value;
                OnPropertyChanged(propertyName);
            }
        }

        public void AddPropertyListValue<T>(string propertyName, T value)
        {
            GetList(propertyName).Add(value);
            OnPropertyChanged(propertyName);
        }

        public void SetPropertyArray<T>(string propertyName, T[] values)
        {
            var list = GetList(propertyName);
            list.Clear();
            list.AddRange(values.Cast<object>());
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Gives the items of a list property; none where it is missing.
        /// </summary>
        protected IEnumerable<T> GetListValues<T>(string propertyName)
        {
            return _properties.TryGetValue(propertyName, out var property) && property is List<object> list
                ? list.Cast<T>()
                : Enumerable.Empty<T>();
        }

        /// <summary>
        /// Declares a property with its first value and tells no one: a new object has no change to report.
        /// </summary>
        protected void DeclareProperty<T>(string propertyName, T value)
        {
            _properties[propertyName] = new SimpleValueProperty { Value = value };
        }

        /// <summary>
        /// Declares an empty list property, so that templates can fill it.
        /// </summary>
        protected void DeclareList(string propertyName)
        {
            GetList(propertyName);
        }

        private List<object> GetList(string propertyName)
        {
            if (!(_properties.TryGetValue(propertyName, out var property) && property is List<object> list))
                _properties[propertyName] = list = new List<object>();
            return list;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyObjectChangedHandler != null)
                _propertyObjectChangedHandler.OnElementPropertyChanged(this, propertyName);
        }

        private static object ValueOf(object property)
        {
            return property is SimpleValueProperty simpleValue ? simpleValue.Value : property;
        }

        private static T ConvertValue<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T typedValue)
                return typedValue;

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)(value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private sealed class SimpleValueProperty : ISimpleValueProperty
        {
            public object Value { get; set; }
        }
    }
}
