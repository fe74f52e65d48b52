/*
 * Defines the exception that MarshalListParametersException returns for a 404 response whose body
 * parses, with the message taken from Detail, DeveloperMessage, Message or the reason phrase, in
 * that order.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace ParametersServiceDB.Parameters
{
    [Serializable]
    public class ResourceNotFoundException : ParametersException
    {
        /// <summary>
        /// Constructors without a status code carry 404 NotFound.
        /// </summary>
        public ResourceNotFoundException()
            : base(HttpStatusCode.NotFound, null)
        {
        }
        public ResourceNotFoundException(string message)
            : base(HttpStatusCode.NotFound, message)
        {
        }

        public ResourceNotFoundException(string message, Exception innerException)
            : base(HttpStatusCode.NotFound, message, innerException)
        {
        }

        /// <summary>
        /// Passes any given status code through unchanged, so an instance built this way need not
        /// carry 404.
        /// </summary>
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
