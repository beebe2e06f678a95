using System;
using System.Runtime.Serialization;

namespace Scada.WebEngine.WebLogic.Controllers
{
    /// <summary>
    ///     Set point description exception
    /// </summary>
    [Serializable]
    public class SetPointDescriptionException : Exception
    {
        /// <inheritdoc />
        public SetPointDescriptionException() {}

        /// <inheritdoc />
        public SetPointDescriptionException(string message)
            : base(message) {}

        /// <inheritdoc />
        public SetPointDescriptionException(string message, Exception inner)
            : base(message, inner) {}

        /// <inheritdoc />
        protected SetPointDescriptionException(SerializationInfo info, StreamingContext context)
            : base(info, context) {}
    }
}
