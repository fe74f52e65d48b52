// Replacement of the REST SDK (stubs/): fluent REST client over HttpClient.
using Autodesk.Http.Abstract;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Http.Pipeline;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http.Fluent
{
    public interface IFluentRestClientFactory
    {
        IFluentRestClient Create(IRestClientPipelineBuilder builder, RestClientOptions options);
    }

    /// <summary>
    /// A success answer with its JSON body read as T.
    /// </summary>
    public class JsonResponse<T>
    {
        public T Body { get; set; }
    }
}

namespace Autodesk.Http.Abstract
{
    public interface IFluentRestClient : IDisposable
    {
        RestRequestBuilder BuildRequest(string name);
    }
}

namespace Autodesk.Http.Fluent.Implementation
{
    /// <summary>
    /// A failed answer; Response carries the status it was made with.
    /// </summary>
    [Serializable]
    public class FluentRestException : Exception
    {
        public FluentRestException(HttpStatusCode statusCode, string message = null, Exception innerException = null)
            : base(message, innerException)
        {
            Response = new HttpResponseMessage(statusCode);
        }

        protected FluentRestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public HttpResponseMessage Response { get; }
    }

    public class FluentRestClientFactory : IFluentRestClientFactory
    {
        public IFluentRestClient Create(IRestClientPipelineBuilder builder, RestClientOptions options) =>
            new FluentRestClient(new HttpClient(builder.Build()), options);
    }

    public sealed class FluentRestClient : IFluentRestClient
    {
        private readonly HttpClient _http;
        private readonly RestClientOptions _options;

        public FluentRestClient(HttpClient http, RestClientOptions options)
        {
            _http = http;
            _options = options;
        }

        public RestRequestBuilder BuildRequest(string name) => new RestRequestBuilder(_http, _options);

        public void Dispose() => _http.Dispose();
    }

    /// <summary>
    /// Builds one request: Scheme://Host/Path/ plus the path fragments and query items. The API_ORIGIN
    /// setting, when set, replaces scheme, host and port.
    /// </summary>
    public sealed class RestRequestBuilder
    {
        private readonly HttpClient _http;
        private readonly RestClientOptions _options;
        private readonly List<string> _fragments = new List<string>();
        private readonly List<string> _query = new List<string>();
        private HttpMethod _method = HttpMethod.Get;
        private Func<HttpResponseMessage, Task<FluentRestException>> _onFailure;

        public RestRequestBuilder(HttpClient http, RestClientOptions options)
        {
            _http = http;
            _options = options;
        }

        public RestRequestBuilder GET
        {
            get
            {
                _method = HttpMethod.Get;
                return this;
            }
        }

        public RestRequestBuilder SendingNoBody => this;

        public RestRequestBuilder AddPathFragment(string fragment)
        {
            _fragments.Add(Uri.EscapeDataString(fragment));
            return this;
        }

        public RestRequestBuilder QueryItem(string name, object value) => QueryItem(true, name, value);

        /// <summary>
        /// Adds name=value only when the condition holds; the value goes out as given.
        /// </summary>
        public RestRequestBuilder QueryItem(bool condition, string name, object value)
        {
            if (condition)
            {
                string text = value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
                _query.Add(name + "=" + text);
            }
            return this;
        }

        public RestRequestBuilder WithExceptionOnFailure(Func<HttpResponseMessage, FluentRestException> onFailure) =>
            WithExceptionOnFailure(msg => Task.FromResult(onFailure(msg)));

        public RestRequestBuilder WithExceptionOnFailure(Func<HttpResponseMessage, Task<FluentRestException>> onFailure)
        {
            _onFailure = onFailure;
            return this;
        }

        /// <summary>
        /// Sends the request, once more with a fresh token after a 401, and reads a success body as T;
        /// a failure throws the exception that the failure factory makes of it.
        /// </summary>
        public async Task<JsonResponse<T>> GetResponseAsync<T>(CancellationToken cancel)
        {
            IRequestSigner signer = _options.Authorization.CustomSigner;
            HttpResponseMessage response = await SendAsync(signer, cancel).ConfigureAwait(false);
            if (response.StatusCode == HttpStatusCode.Unauthorized && signer != null)
            {
                response.Dispose();
                signer.Invalidate();
                response = await SendAsync(signer, cancel).ConfigureAwait(false);
            }
            using (response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw await _onFailure(response).ConfigureAwait(false);
                }
                string content = await response.Content.ReadAsStringAsync(cancel).ConfigureAwait(false);
                return new JsonResponse<T> { Body = JsonConvert.DeserializeObject<T>(content) };
            }
        }

        private async Task<HttpResponseMessage> SendAsync(IRequestSigner signer, CancellationToken cancel)
        {
            var request = new HttpRequestMessage(_method, BuildUri());
            if (signer != null)
            {
                await signer.SignAsync(request, cancel).ConfigureAwait(false);
            }
            return await _http.SendAsync(request, cancel).ConfigureAwait(false);
        }

        private Uri BuildUri()
        {
            ServiceHost host = _options.Host;
            string origin = Environment.GetEnvironmentVariable("API_ORIGIN");
            string root = string.IsNullOrWhiteSpace(origin) ? host.Scheme + "://" + host.Host : new Uri(origin).GetLeftPart(UriPartial.Authority);
            string path = string.Join("/", new[] { host.Path }.Concat(_fragments));
            string query = _query.Count > 0 ? "?" + string.Join("&", _query) : string.Empty;
            return new Uri(root + "/" + path + query);
        }
    }
}
