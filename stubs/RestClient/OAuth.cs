// Replacement of the REST SDK (stubs/): desktop token signing.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http.OAuth
{
    /// <summary>
    /// No usable access token could be had.
    /// </summary>
    public class OAuthTokenInvalidException : Exception
    {
        public OAuthTokenInvalidException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Http.OAuth.Implementation
{
    /// <summary>
    /// Signs requests with the bearer token that the desktop session provides.
    /// </summary>
    public class DesktopRequestSigner : IRequestSigner
    {
        private readonly Func<CancellationToken, Task<string>> _tokenProvider;
        private readonly Action _invalidate;

        public DesktopRequestSigner(Func<CancellationToken, Task<string>> tokenProvider, Action invalidate)
        {
            _tokenProvider = tokenProvider;
            _invalidate = invalidate;
        }

        public async Task SignAsync(HttpRequestMessage request, CancellationToken cancel)
        {
            string token = await _tokenProvider(cancel).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(token))
            {
                throw new OAuthTokenInvalidException("No access token: the user is not signed in.");
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public void Invalidate() => _invalidate();
    }
}
