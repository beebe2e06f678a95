using System;
using System.Runtime.Serialization;

namespace Scada.WebEngine.Data
{
    /// <summary>
    /// Base of the exceptions whose message is meant for the user.
    /// </summary>
    [Serializable]
    public class UserException : Exception
    {
        public UserException() { }

        public UserException(string message) : base(message) { }

        public UserException(string message, Exception inner) : base(message, inner) { }

        protected UserException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
