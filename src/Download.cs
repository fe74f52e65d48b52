/*
 * Turns calls on the parameters and administration clients into DownloadResult values instead of
 * exceptions. Each public method awaits one client request, catches failures and maps them to a
 * DownloadStatus, usually keeping the exception message. GetBindings and GetAccountDetails first
 * derive the owner account id from the type id. GetBindings then reads four metadata entries of
 * the first listed parameter through private readers. Those readers fall back to empty or false
 * values when an entry is missing or has the wrong JSON type.
 */
using Autodesk.Http.Fluent;
using ParametersServiceDB.Administration;
using ParametersServiceDB.Parameters;
using ParametersServiceDB.Parameters.Entities;
using ParametersServiceDB.Administration.Entities;
using Newtonsoft.Json.Linq;
using Autodesk.Http.OAuth;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ParametersServiceDB
{
	public class Download
	{
		public static async Task<DownloadResult<string>> GetSchema(IParametersClient client, string typeId)
		{
			try
			{
				// The schema body is returned as its JSON text; on success only Result is set,
				// leaving Status at its default enum value.
				JsonResponse<JObject> response = await client.GetSchema(typeId, CancellationToken.None);
				return new DownloadResult<string>() { Result = response.Body.ToString() };
			}
			catch (ArgumentException)
			{
				// An argument error from the client is reported as not found, not as a bad
				// request.
				return new DownloadResult<string>() { Status = DownloadStatus.NotFound };
			}
			catch (BadRequestException)
			{
				return new DownloadResult<string>() { Status = DownloadStatus.BadRequest };
			}
			catch (ResourceNotFoundException)
			{
				return new DownloadResult<string>() { Status = DownloadStatus.NotFound };
			}
			catch (Exception)
			{
				// Any other failure becomes a network error, and unlike the other methods no
				// message is kept.
				return new DownloadResult<string>() { Status = DownloadStatus.NetworkError };
			}
		}

		// Schema ids have the form <other parts>.<owner account>, optionally followed by a colon and more.
		// Account ids are case-insensitive UUIDs,
		// sometimes in a compressed form without dashes in them.
		// The Parameters Service is only willing to accept account IDs in a case insenstive UUID form with dashes
		// So we must convert it, naively, for the time being.

		private static string GetOwnerAccountId(string typeId)
		{
			// Example: "a.b.c:x" drops ":x", splits into "a", "b" and "c", and keeps the last
			// part, "c".
			int colonPos = typeId.IndexOf(':');
			string[] typeIdParts = (colonPos < 0 ? typeId : typeId.Substring(0, colonPos)).Split('.');
			string result = typeIdParts[typeIdParts.Length - 1];
			// A 32-character part is cut into pieces of 8, 4, 4, 4 and 12 characters joined by
			// dashes, giving 36 characters; any other length is returned unchanged.
			if (result.Length == 32)
			{
				result = string.Join("-", new string[] { result.Substring(0, 8), result.Substring(8, 4), result.Substring(12, 4), result.Substring(16, 4), result.Substring(20, 12) });
			}
			return result;
		}

		/// <summary>
		/// Gives the "id" member only when the token is an object and that member is a string;
		/// otherwise it gives an empty string.
		/// </summary>
		private static string FindTypeIdMemberInJSON(JToken token)
		{
			if (token.Type == JTokenType.Object)
			{
				var id = token["id"];
				if (id != null && id.Type == JTokenType.String)
				{
					return id.ToString();
				}
			}
			return string.Empty;
		}

		private static string ReadGroup(Metadata? metadata)
		{
			if (metadata == null)
			{
				return string.Empty;
			}
			return FindTypeIdMemberInJSON(metadata.Value);
		}

		private static List<string> ReadCategories(Metadata? metadata)
		{
			List<string> categories = new List<string>();
			// Anything but an array yields an empty list, and array entries without a usable id
			// are skipped.
			if (metadata != null && metadata.Value.Type == JTokenType.Array)
			{
				foreach (JToken category in (JArray)metadata.Value)
				{
					string catid = FindTypeIdMemberInJSON(category);
					if (!string.IsNullOrWhiteSpace(catid))
					{
						categories.Add(catid);
					}
				}
			}

			return categories;
		}

		private static string ReadInstanceTypeAssociation(Metadata? metadata)
		{
			if (metadata != null && metadata.Value.Type == JTokenType.String)
			{
				return metadata.Value.ToString();
			}
			return string.Empty;
		}

		private static bool ReadIsHidden(Metadata? metadata)
		{
			// True only for an explicit boolean true; a missing or non-boolean entry counts as not
			// hidden.
			return (metadata != null && metadata.Value.Type == JTokenType.Boolean && (bool)metadata.Value);
		}

		private static Metadata? FindMetadata(List<Metadata> metadata, string id)
		{
			// Gives the first entry whose Id equals the given id exactly, or null when none
			// matches.
			return metadata.Find(md => md.Id == id);
		}

		public static async Task<DownloadResult<DownloadOptions>> GetBindings(IParametersClient client, string typeId)
		{
			try
			{
				string accountId = GetOwnerAccountId(typeId);
				// The same derived account id is passed as both of the first two arguments, and
				// the listing is narrowed to this single type id.
				JsonResponse<ParametersPage> response = await client.ListParameters(accountId, accountId, null, null, new List<string>() { typeId }, CancellationToken.None);
				// Only the first result is used, since the listing is filtered to this single type
				// id; an empty listing means the parameter is not found.
				if (response.Body.Results.Count == 0)
				{
					return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.NotFound };
				}
				Parameter param = response.Body.Results[0];
				Metadata? categoriesMD = FindMetadata(param.Metadata, "categories");
				Metadata? instanceMD = FindMetadata(param.Metadata, "instanceTypeAssociation");
				Metadata? isHiddenMD = FindMetadata(param.Metadata, "isHidden");
				Metadata? groupMD = FindMetadata(param.Metadata, "group");

				// A value of "instance" in any letter case makes IsInstance true; any other value
				// or a missing entry gives false, and a missing isHidden entry leaves Visible
				// true.
				DownloadOptions result = new DownloadOptions()
				{
					CategoryTypeIds = ReadCategories(categoriesMD),
					IsInstance = string.Equals(ReadInstanceTypeAssociation(instanceMD), "INSTANCE", StringComparison.OrdinalIgnoreCase),
					Visible = !ReadIsHidden(isHiddenMD),
					GroupTypeId = ReadGroup(groupMD)
				};

				return new DownloadResult<DownloadOptions>() { Result = result };
			}
			catch (OAuthTokenInvalidException ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.Unauthenticated, Message = ex.Message };
			}
			catch (UnauthenticatedException ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.Unauthenticated, Message = ex.Message };
			}
			catch (AccessDeniedException ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.AccessDenied, Message = ex.Message };
			}
			catch (BadRequestException ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.NotFound, Message = ex.Message };
			}
			catch (ResourceNotFoundException ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.NotFound, Message = ex.Message };
			}
			catch (ParametersException ex)
			{
				// Only HTTP 500 counts as a server error; any other status on a
				// ParametersException becomes a network error.
				if (ex.Response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
				{
					return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.ServerError, Message = ex.Message };
				}
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.NetworkError, Message = ex.Message };
			}
			catch (Exception ex)
			{
				return new DownloadResult<DownloadOptions>() { Status = DownloadStatus.NetworkError, Message = ex.Message };
			}
		}

		public static async Task<DownloadResult<string>> GetAccountDetails(IAdministrationClient client, string typeId)
		{
			try
			{
				JsonResponse<Account> response = await client.GetAccount(GetOwnerAccountId(typeId), CancellationToken.None);
				// Only the account's name is returned.
				return new DownloadResult<string>() { Result = response.Body.Name };
			}
			catch (OAuthTokenInvalidException ex)
			{
				return new DownloadResult<string>() { Status = DownloadStatus.Unauthenticated, Message = ex.Message };
			}
			catch (AdministrationException ex)
			{
				// Maps 401 to Unauthenticated, 403 to AccessDenied, 404 to NotFound and 500 to
				// ServerError; any other code stays a network error.
				DownloadStatus status = DownloadStatus.NetworkError;
				if (ex.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					status = DownloadStatus.Unauthenticated;
				}
				else if (ex.Response.StatusCode == System.Net.HttpStatusCode.Forbidden)
				{
					status = DownloadStatus.AccessDenied;
				}
				else if (ex.Response.StatusCode == System.Net.HttpStatusCode.NotFound)
				{
					status = DownloadStatus.NotFound;
				}
				else if (ex.Response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
				{
					status = DownloadStatus.ServerError;
				}

				return new DownloadResult<string>() { Status = status, Message = ex.Message };
			}

			catch (Exception ex)
			{
				return new DownloadResult<string>() { Status = DownloadStatus.NetworkError, Message = ex.Message };
			}
		}
	}
}
