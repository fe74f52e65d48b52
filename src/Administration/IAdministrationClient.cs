using Autodesk.Http.Fluent;
using ParametersServiceDB.Administration.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// AdministrationClient Interface that performs asynchronous REST calls.
    /// </summary>
    public interface IAdministrationClient : IDisposable
    {
        /// <summary>
        /// Get Account details for a valid Account ID
        /// </summary>
        /// <param name="accountId">The ID of an Account</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns>Account details for the specified Account</returns>
        Task<JsonResponse<Account>> GetAccount(string accountId, CancellationToken cancel = default);

        /// <summary>
        /// Get Account details for a valid Account ID
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns>Account details for the specified Account</returns>
        Task<JsonResponse<Account>> GetAccount(GetAccountRequest request, CancellationToken cancel = default);
    }
}
