#region Using Directives

using System;

using System.Runtime.Serialization;

#endregion

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    /// The exception that is thrown when the API is accessed before it is loaded
    /// </summary>
    [Serializable]
    public class ApiNotLoadedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApiNotLoadedException"/> class.
        /// </summary>
        public ApiNotLoadedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiNotLoadedException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ApiNotLoadedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiNotLoadedException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The inner exception.</param>
        public ApiNotLoadedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiNotLoadedException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is null.</exception>
        /// <exception cref="System.Runtime.Serialization.SerializationException">The class name is null or <see cref="HResult" /> is zero (0).</exception>
        protected ApiNotLoadedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
