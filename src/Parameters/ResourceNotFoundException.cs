using System;
using System.Net;
using System.Runtime.Serialization;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// Raised by the response parser for a 404 status.
    /// </summary>
    [Serializable]
    public class ResourceNotFoundException : ParametersException
    {
        /// <summary>
        /// Inherits the 400 default status from ParametersException.
        /// </summary>
        public ResourceNotFoundException()
        {
        }
        public ResourceNotFoundException(string message)
            : base(message)
        {
        }

        public ResourceNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ResourceNotFoundException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(statusCode, message, innerException)
        {
        }

        protected ResourceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
