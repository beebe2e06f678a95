using System;
using System.Runtime.Serialization;

namespace Scada.Common
{
    /// <summary>
    /// The exception that is thrown when a project or connection is loaded before the previous one was unloaded.
    /// </summary>
    [Serializable]
    public class NotUnloadedException : Exception
    {
        public NotUnloadedException() { }

        public NotUnloadedException(string message) : base(message) { }

        public NotUnloadedException(string message, Exception inner) : base(message, inner) { }

        protected NotUnloadedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The exception that is thrown when a project is needed and none is loaded.
    /// </summary>
    [Serializable]
    public class ProjectNotLoadedException : Exception
    {
        public ProjectNotLoadedException() { }

        public ProjectNotLoadedException(string message) : base(message) { }

        public ProjectNotLoadedException(string message, Exception inner) : base(message, inner) { }

        protected ProjectNotLoadedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The exception that is thrown when a registry cannot be added or removed.
    /// </summary>
    [Serializable]
    public class RegistryOperationException : Exception
    {
        public RegistryOperationException() { }

        public RegistryOperationException(string message) : base(message) { }

        public RegistryOperationException(string message, Exception inner) : base(message, inner) { }

        protected RegistryOperationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The exception that is thrown when the project holds no metadata for a name.
    /// </summary>
    [Serializable]
    public class MissingMetadataException : Exception
    {
        public MissingMetadataException() { }

        public MissingMetadataException(string message) : base(message) { }

        public MissingMetadataException(string message, Exception inner) : base(message, inner) { }

        protected MissingMetadataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The exception that is thrown when a value is written while the system is read-only.
    /// </summary>
    [Serializable]
    public class SystemReadOnlyException : Exception
    {
        public SystemReadOnlyException() { }

        public SystemReadOnlyException(string message) : base(message) { }

        public SystemReadOnlyException(string message, Exception inner) : base(message, inner) { }

        protected SystemReadOnlyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
