using System;
using System.Runtime.Serialization;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Represents an exception that is thrown when element binding info object cannot be created.
    /// </summary>
    [Serializable]
    public class ElementBindingInfoException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the ElementBindingInfoException class.
        /// </summary>
        public ElementBindingInfoException() { }

        /// <summary>
        /// Initializes a new instance of the ElementBindingInfoException class with a specified error message.
        /// </summary>
        public ElementBindingInfoException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the ElementBindingInfoException class with a specified error message and inner exception.
        /// </summary>
        public ElementBindingInfoException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the ElementBindingInfoException class with the serialized data.
        /// </summary>
        protected ElementBindingInfoException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
