using Scada.WebEngine.Data;
using System;
using System.Runtime.Serialization;

namespace Scada.WebEngine.WebLogic
{
    /// <summary>
    /// Исключение, связанное с нарушениями при работе сессии веб-клиента с SCADA-приложением
    /// </summary>
    [Serializable]
    public class WebSessionException : UserException
    {
        /// <summary>
        /// Создает экземпляр WebSessionException
        /// </summary>
        public WebSessionException()
        {
        }

        /// <summary>
        /// Создает экземпляр WebSessionException
        /// </summary>
        public WebSessionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Создает экземпляр WebSessionException
        /// </summary>
        public WebSessionException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Создает экземпляр WebSessionException
        /// </summary>
        protected WebSessionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
