using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.Abstract;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.Pipeline;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ParametersServiceDB.Parameters.Entities;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// Default instance implementation of the IParametersClient interface.
    /// </summary>
    public class ParametersClient : IParametersClient, IDisposable
    {
        /// <summary>
        /// Default fluent REST client.
        /// </summary>
        private readonly IFluentRestClient _client;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="client">REST client to use.</param>
        public ParametersClient(IFluentRestClient client)
        {
            // References
            Check.IsNotNull(client, nameof(client));

            _client = client;
        }

        /// <summary>
        /// Gets a Schema with Metadata and Binding information
        /// </summary>
        /// <param name="typeId">typeId of the Parameter</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns> Returns the multi-lingual Schema for the specified Parameter (based on schema name), including the Spec and/or Metadata and Binding information (if available). </returns>
        public async Task<JsonResponse<JObject>> GetSchema(string typeId, CancellationToken cancel = default)
        {
            // Check parameters
            Check.IsNotNullOrWhitespace(typeId, nameof(typeId));

            // Execute REST request
#pragma warning disable ConfigureAwaitChecker // Calls with ConfigureAwait(false) should be first await in method
            return await _client.BuildRequest("GetSchema")
               .GET
               .AddPathFragment("schemas")
               .AddPathFragment(typeId)
               .QueryItem("compatibility", HttpUtility.UrlEncode("[1.0.0,4.0.0)"))
               .SendingNoBody
               .WithExceptionOnFailure(async (msg) =>
               {
                   // Failures are run through the same body parser as ListParameters, so schema
                   // errors surface as the same typed exceptions.
                   return await MarshalListParametersException(msg);
               })
               .GetResponseAsync<JObject>(cancel)
               .ConfigureAwait(false);
        }

        /// <summary>
        /// Gets list of Categories in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="offset">(optional) Pagination offset</param>
        /// <param name="limit">(optional) Pagination limit. Default is no limit.</param>
        /// <param name="filterBindable">(optional) Used to request only Categories that support bindings when set to true (values are case-insensitive). Otherwise if set to false it returns all Categories regardless of their binding support. Default is false.</param> /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        public async Task<JsonResponse<CategoriesPage>> ListCategories(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default)
        {
            // Packs the loose arguments into a request object so both overloads share one code
            // path.
            return await ListCategories(new ListBindingsRequest
            {
                Offset = offset,
                Limit = limit,
                FilterBindable = filterBindable
            }, cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets list of Categories in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        public async Task<JsonResponse<CategoriesPage>> ListCategories(ListBindingsRequest request, CancellationToken cancel = default)
        {
            // Unlike ListParameters, a failure here maps only the status and reason phrase; the
            // response body is not parsed.
            return await ListBindings<CategoriesPage>("categories", request, cancel);
        }

        /// <summary>
        /// Gets list of Groups in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="offset">(optional) Pagination offset</param>
        /// <param name="limit">(optional) Pagination limit. Default is no limit.</param>
        /// <param name="filterBindable">(optional) Used to request only Categories that support bindings when set to true (values are case-insensitive). Otherwise if set to false it returns all Categories regardless of their binding support. Default is false.</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        public async Task<JsonResponse<GroupsPage>> ListGroups(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default)
        {
            return await ListGroups(new ListBindingsRequest
            {
                Offset = offset,
                Limit = limit,
                FilterBindable = filterBindable
            }, cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets list of Groups in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        public async Task<JsonResponse<GroupsPage>> ListGroups(ListBindingsRequest request, CancellationToken cancel = default)
        {
            return await ListBindings<GroupsPage>("groups", request, cancel);
        }

        /// <summary>
        /// This method handles the request to list categories or groups
        /// </summary>
        private async Task<JsonResponse<BindingPage>> ListBindings<BindingPage>(string pathSegment, ListBindingsRequest request, CancellationToken cancel)
        {
            // Both ListCategories and ListGroups go through here, and both send the request name
            // "ListCategories".
            Check.IsNotNull(request, nameof(request));

#pragma warning disable ConfigureAwaitChecker
            // Offset, limit and filter[bindable] are added only when the caller set them, so a
            // null value leaves the server default in place.
            return await _client.BuildRequest("ListCategories")
               .GET
               .AddPathFragment("classifications")
               .AddPathFragment(pathSegment)
               .QueryItem(request.Offset != null, "offset", request.Offset.GetValueOrDefault())
               .QueryItem(request.Limit != null, "limit", request.Limit.GetValueOrDefault())

               .QueryItem(request.FilterBindable != null, "filter[bindable]", request.FilterBindable.GetValueOrDefault())

               .SendingNoBody
               .WithExceptionOnFailure((msg) => new ParametersException(msg.StatusCode, msg.ReasonPhrase))
               .GetResponseAsync<BindingPage>(cancel)
               .ConfigureAwait(false);
        }

        /// <summary>
        /// Convenience overload; validation happens in the request overload it forwards to.
        /// </summary>
        public async Task<JsonResponse<ParametersPage>> ListParameters(string accountId, string collectionId, int? offset, int? limit, List<string> parameterTypeIds, CancellationToken cancel = default)
        {
            return await ListParameters(new ListParametersRequest
            {
                AccountId = accountId,
                CollectionId = collectionId,
                Offset = offset,
                Limit = limit,
                ParameterTypeIds = parameterTypeIds
            }, cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// ParameterTypeIds must not be null, but it may be empty, in which case no ids query item
        /// is sent.
        /// </summary>
        public async Task<JsonResponse<ParametersPage>> ListParameters(ListParametersRequest request, CancellationToken cancel = default)
        {
            // Check parameters
            Check.IsNotNull(request, nameof(request));
            Check.IsNotNullOrWhitespace(request.AccountId, nameof(request.AccountId));
            Check.IsNotNullOrWhitespace(request.CollectionId, nameof(request.CollectionId));
            Check.IsNotNull(request.ParameterTypeIds, nameof(request.ParameterTypeIds));

            // Each id is checked because the ids are joined with commas. Example: ["a","b"]
            // becomes ids=a,b, and a blank entry would produce an empty slot such as "a,,b".
            foreach (var ptId in request.ParameterTypeIds)
            {
                Check.IsNotNullOrWhitespace(ptId, nameof(request.ParameterTypeIds));
            }

            // Execute REST request
#pragma warning disable ConfigureAwaitChecker
            return await _client.BuildRequest("ListParameters")
               .GET
               .AddPathFragment("accounts")
               .AddPathFragment(request.AccountId)
               .AddPathFragment("collections")
               .AddPathFragment(request.CollectionId)
               .AddPathFragment("parameters")
               .QueryItem(request.Offset.HasValue, "offset", request.Offset.GetValueOrDefault())
               .QueryItem(request.Limit.HasValue, "limit", request.Limit.GetValueOrDefault())
               .QueryItem(request.ParameterTypeIds.Count > 0, "ids", string.Join(",", request.ParameterTypeIds))
               .SendingNoBody
               .WithExceptionOnFailure(async (msg) =>
               {
                   return await MarshalListParametersException(msg);
               })
               .GetResponseAsync<ParametersPage>(cancel)
               .ConfigureAwait(false);
        }

        /// <summary>
        /// Turns a failed response into a typed exception: 401 becomes AccessDeniedException or
        /// UnauthenticatedException, 400 becomes BadRequestException, 404 becomes
        /// ResourceNotFoundException, and anything else becomes ParametersException.
        /// </summary>
        private static async Task<FluentRestException> MarshalListParametersException(HttpResponseMessage msg)
        {
            // Every failure inside is caught below, so this method always returns an exception and
            // never throws one, even when the body is malformed JSON.
            try
            {
                // A null Content is treated like an empty body, so both end up on the "No response
                // body" path.
                var content = null != msg.Content ? await msg.Content.ReadAsStringAsync().ConfigureAwait(false) : "";
                if (string.IsNullOrWhiteSpace(content))
                {
                    return new ParametersException(msg.StatusCode, "No response body");
                }

                var body = JsonConvert.DeserializeObject<ParametersError>(content);

                // A body of literal JSON "null" deserializes to null; the reason phrase is then
                // the only message available.
                if (body == null)
                {
                    return new ParametersException(msg.StatusCode, msg.ReasonPhrase);
                }
                // For 401 the order matters: a Detail yields AccessDeniedException, and only
                // without a Detail does a DeveloperMessage yield UnauthenticatedException. Message
                // is never consulted for 401.
                if (msg.StatusCode == HttpStatusCode.Unauthorized)
                {
                    if (!string.IsNullOrWhiteSpace(body.Detail))
                    {
                        return new AccessDeniedException(msg.StatusCode, body.Detail);
                    }
                    if (!string.IsNullOrWhiteSpace(body.DeveloperMessage))
                    {
                        return new UnauthenticatedException(msg.StatusCode, body.DeveloperMessage);
                    }
                    return new AccessDeniedException(msg.StatusCode, msg.ReasonPhrase);
                }
                // The message is picked by first non-blank value in the order Detail,
                // DeveloperMessage, Message, reason phrase. Example: Detail "" and
                // DeveloperMessage "bad id" gives "bad id".
                var errmsg = !string.IsNullOrWhiteSpace(body.Detail) ? body.Detail :
                    (!string.IsNullOrWhiteSpace(body.DeveloperMessage) ? body.DeveloperMessage :
                        (!string.IsNullOrWhiteSpace(body.Message) ? body.Message : msg.ReasonPhrase));

                if (msg.StatusCode == HttpStatusCode.BadRequest)
                {
                    return new BadRequestException(msg.StatusCode, errmsg);
                }

                if (msg.StatusCode == HttpStatusCode.NotFound)
                {
                    return new ResourceNotFoundException(msg.StatusCode, errmsg);
                }

                return new ParametersException(msg.StatusCode, errmsg);
            }
            catch (Exception ex)
            {
                // The original parse or read failure is kept as the inner exception so its cause
                // stays visible to callers.
                return new ParametersException(msg.StatusCode, "Failed to parse response body", ex);
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Guards against disposing the shared REST client twice.
        /// </summary>
        private bool disposedValue = false;
        /// <summary>
        /// Permits deterministic destruction of this object.
        /// </summary>
        /// <param name="disposing">Is this being disposed by the garbage collector during finalization?</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The REST client is released only on explicit Dispose, never during finalization.
                if (disposing)
                {
                    _client.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Deterministically destroys this instance of the class.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose( bool disposing ) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
