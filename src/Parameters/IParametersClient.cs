using Autodesk.Http.Fluent;
using ParametersServiceDB.Parameters.Entities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// ParametersClient Interface that performs asynchronous REST calls.
    /// </summary>
    public interface IParametersClient : IDisposable
    {
        /// <summary>
        /// Returns the multi-lingual Schema for the specified Parameter (based on Schema name), including the Spec and/or Metadata information (if available)
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<Newtonsoft.Json.Linq.JObject>> GetSchema(string typeId, CancellationToken cancel = default);

        /// <summary>
        /// Gets list of Categories in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="offset">(optional) Pagination offset</param>
        /// <param name="limit">(optional) Pagination limit. Default is no limit.</param>
        /// <param name="filterBindable">(optional) Used to request only Categories that support bindings when set to true (values are case-insensitive). Otherwise if set to false it returns all Categories regardless of their binding support. Default is false.</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<CategoriesPage>> ListCategories(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default);

        /// <summary>
        /// Gets list of Categories in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<CategoriesPage>> ListCategories(ListBindingsRequest request, CancellationToken cancel = default);

        /// <summary>
        /// Gets list of Groups in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="offset">(optional) Pagination offset</param>
        /// <param name="limit">(optional) Pagination limit. Default is no limit.</param>
        /// <param name="filterBindable">(optional) Used to request only Categories that support bindings when set to true (values are case-insensitive). Otherwise if set to false it returns all Categories regardless of their binding support. Default is false.</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<GroupsPage>> ListGroups(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default);

        /// <summary>
        /// Gets list of Groups in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<GroupsPage>> ListGroups(ListBindingsRequest request, CancellationToken cancel = default);

        /// <summary>
        /// Get a list of Parameters in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="accountId"> Account ID (if valid) of the account for which the Parameters should be pulled.</param>
        /// <param name="collectionId">The ID of the collection to get Parameters from ofr the account.</param>
        /// <param name="offset">(optional) Pagination offset</param>
        /// <param name="limit">(optional) Pagination limit. Default is no limit.</param>
        /// <param name="parameterTypeIds">A list of parameterTypeIds to get values for.</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<ParametersPage>> ListParameters(string accountId, string collectionId, int? offset, int? limit, List<string> parameterTypeIds, CancellationToken cancel = default);

        /// <summary>
        /// Gets list of Parameters in paginated format. The first page is in the payload by default or the next page's URL is in the field nextUrl.
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns></returns>
        Task<JsonResponse<ParametersPage>> ListParameters(ListParametersRequest request, CancellationToken cancel = default);
    }
}
