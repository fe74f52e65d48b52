using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.Abstract;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.Pipeline;
using ParametersServiceDB.Administration.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// Default instance implementation of the IAdministrationClient interface.
    /// </summary>
    public class AdministrationClient : IAdministrationClient, IDisposable
    {
        /// <summary>
        /// Default fluent REST client.
        /// </summary>
        private readonly IFluentRestClient _client;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="client">REST client to use.</param>
        public AdministrationClient(IFluentRestClient client)
        {
            // References
            Check.IsNotNull(client, nameof(client));

            // The client takes ownership of this REST client and disposes it with itself.
            _client = client;
        }

        /// <summary>
        /// Get Account details for a valid Account ID
        /// </summary>
        /// <param name="accountId">The ID of an Account</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns>Account details for the specified Account</returns>
        public async Task<JsonResponse<Account>> GetAccount(string accountId, CancellationToken cancel = default)
        {
            return await GetAccount(new GetAccountRequest { AccountId = accountId }, cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// Get Account details for a valid Account ID
        /// </summary>
        /// <param name="request">The request object containing the parameters to process the request</param>
        /// <param name="cancel">A CancellationToken to observe. Default no cancellation.</param>
        /// <returns>Account details for the specified Account</returns>
        public async Task<JsonResponse<Account>> GetAccount(GetAccountRequest request, CancellationToken cancel = default)
        {
            // Check parameters
            Check.IsNotNull(request, nameof(request));
            // The account id becomes a path segment, so a blank value would hit a different route.
            Check.IsNotNullOrWhitespace(request.AccountId, nameof(request.AccountId));

            // Execute REST request
#pragma warning disable ConfigureAwaitChecker // Calls with ConfigureAwait(false) should be first await in method
            return await _client.BuildRequest("GetAccount")
               .GET
               .AddPathFragment("accounts")
               .AddPathFragment(request.AccountId)
               .SendingNoBody
               .WithExceptionOnFailure((msg) => new AdministrationException(msg.StatusCode, msg.ReasonPhrase))
               .GetResponseAsync<Account>(cancel)
               .ConfigureAwait(false);
        }

        #region IDisposable Support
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
