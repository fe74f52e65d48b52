/*
 * Two exception types derived from ParametersException that let Download tell bad requests and
 * denied access apart from other parameter errors. Each constructor only passes its arguments to
 * the base.
 */
namespace ParametersServiceDB.Parameters;

using System;
using System.Net;
using System.Runtime.Serialization;

/// <summary>
/// Special handling of exception with BadRequest response.
/// </summary>
[Serializable]
public class BadRequestException : ParametersException
{
	public BadRequestException() { }

	public BadRequestException(string message) : base(message) { }

	public BadRequestException(string message, Exception innerException) : base(message, innerException) { }

	/// <summary>
	/// Carries the HTTP status code through to the base; the inner exception is optional.
	/// </summary>
	public BadRequestException(HttpStatusCode statusCode, string message, Exception innerException = null)
		: base(statusCode, message, innerException) { }

	/// <summary>
	/// Deserialization constructor used with the Serializable attribute to rebuild the exception
	/// from SerializationInfo.
	/// </summary>
	protected BadRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}

/// <summary>
/// Special handling of exception with AccessDeniedException  response.
/// </summary>
[Serializable]
public class AccessDeniedException : ParametersException
{
	public AccessDeniedException() { }

	public AccessDeniedException(string message) : base(message) { }

	public AccessDeniedException(string message, Exception innerException) : base(message, innerException) { }

	public AccessDeniedException(HttpStatusCode statusCode, string message, Exception innerException = null)
		: base(statusCode, message, innerException) { }

	/// <summary>
	/// Deserialization constructor, matching the one on BadRequestException.
	/// </summary>
	protected AccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
