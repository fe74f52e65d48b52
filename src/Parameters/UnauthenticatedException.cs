/*
 * Defines the exception returned for a 401 response whose body has a blank Detail but a non-blank
 * DeveloperMessage, which becomes the message.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace ParametersServiceDB.Parameters
{
    [Serializable]
    public class UnauthenticatedException : ParametersException
    {
        /// <summary>
        /// Chains to the parameterless ParametersException constructor, so the status is 400
        /// BadRequest, not 401; the two constructors below without a status code do the same.
        /// </summary>
        public UnauthenticatedException()
        {
        }
        public UnauthenticatedException(string message)
            : base(message)
        {
        }

        public UnauthenticatedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public UnauthenticatedException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(statusCode, message, innerException)
        {
        }

        protected UnauthenticatedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
