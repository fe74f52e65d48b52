/*
 * Defines the base exception for Parameters client failures, which ListBindings and
 * MarshalListParametersException raise with the response status; ResourceNotFoundException and
 * UnauthenticatedException derive from it.
 */
using Autodesk.Http.Fluent.Implementation;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace ParametersServiceDB.Parameters
{
    [Serializable]
    public class ParametersException : FluentRestException
    {
        /// <summary>
        /// Constructors without a status code report 400 BadRequest.
        /// </summary>
        public ParametersException()
          : base(HttpStatusCode.BadRequest)
        {
        }
        public ParametersException(string message)
            : base(HttpStatusCode.BadRequest, message)
        {
        }

        public ParametersException(string message, Exception innerException)
            : base(HttpStatusCode.BadRequest, message, innerException)
        {
        }

        public ParametersException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(statusCode, message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data for [Serializable] support.
        /// </summary>
        protected ParametersException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
