using System;
using System.Runtime.Serialization;
using Scada.WebEngine.Data;

namespace Scada.WebEngine.WebLogic.Registries
{
    /// <summary>
    /// Represents an exception that is thrown when a data source error occurs.
    /// </summary>
    [Serializable]
    public class DataSourceException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the DataSourceException class.
        /// </summary>
        public DataSourceException() { }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class with a specified error message.
        /// </summary>
        public DataSourceException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class with a specified error message and inner exception.
        /// </summary>
        public DataSourceException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the DataSourceException class with the serialized data.
        /// </summary>
        protected DataSourceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
