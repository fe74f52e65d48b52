// Replacement of the REST SDK (stubs/): request and client options.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http
{
    /// <summary>
    /// Base of the typed request objects.
    /// </summary>
    public abstract class RestRequest
    {
    }

    public class ServiceHost
    {
        public string Host { get; set; }
        public string Path { get; set; }
        public string Scheme { get; set; }
    }

    public enum RequestSignerType
    {
        Receiver,
        Custom
    }

    /// <summary>
    /// Signs each request; Invalidate is called when the service rejects the credentials.
    /// </summary>
    public interface IRequestSigner
    {
        Task SignAsync(HttpRequestMessage request, CancellationToken cancel);
        void Invalidate();
    }

    public class AuthorizationOptions
    {
        public RequestSignerType SignerType { get; set; }
        public IRequestSigner CustomSigner { get; set; }
    }

    public class RestClientOptions
    {
        public ServiceHost Host { get; set; }
        public AuthorizationOptions Authorization { get; set; } = new AuthorizationOptions();
    }

    /// <summary>
    /// Options of an OAuth2 signing pipeline.
    /// </summary>
    public class PipelineOptions
    {
    }
}

namespace Autodesk.Http.CircuitBreaker
{
    /// <summary>
    /// Circuit breaker settings; carried with the client defaults, not acted on here.
    /// </summary>
    public class CircuitBreakerConfig
    {
        public TimeSpan DurationOfBreak { get; set; }
        public double FailureThreshold { get; set; }
        public int MinimumThroughput { get; set; }
        public string Name { get; set; }
        public TimeSpan SamplingWindow { get; set; }
    }
}

namespace Autodesk.Http.Pipeline
{
    /// <summary>
    /// Builds the message handler that a REST client sends through.
    /// </summary>
    public interface IRestClientPipelineBuilder
    {
        HttpMessageHandler Build();
    }

    public class RestClientPipelineBuilder : IRestClientPipelineBuilder
    {
        public HttpMessageHandler Build() => new SocketsHttpHandler();
    }
}
