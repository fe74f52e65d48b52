/*
 * Defines the exception that AdministrationClient.GetAccount raises on a failed response, carrying
 * the HTTP status code and reason phrase; constructors without a status code report 400
 * BadRequest.
 */
using Autodesk.Http.Fluent.Implementation;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace ParametersServiceDB.Administration
{
    [Serializable]
    public class AdministrationException : FluentRestException
    {
        public AdministrationException()
          : base(HttpStatusCode.BadRequest)
        {
        }
        public AdministrationException(string message)
            : base(HttpStatusCode.BadRequest, message)
        {
        }

        public AdministrationException(string message, Exception innerException)
            : base(HttpStatusCode.BadRequest, message, innerException)
        {
        }

        /// <summary>
        /// Used by GetAccount; innerException defaults to null, so a status and message alone are
        /// enough.
        /// </summary>
        public AdministrationException(HttpStatusCode statusCode, string message, Exception innerException = null)
            : base(statusCode, message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception from serialized data, as a [Serializable] type needs.
        /// </summary>
        protected AdministrationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
