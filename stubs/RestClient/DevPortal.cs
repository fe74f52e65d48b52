// Replacement of the REST SDK (stubs/): client defaults and client factories.
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Autodesk.Http.DevPortal
{
    public class RetryOptions
    {
        public bool Enabled { get; set; }
        public int Retries { get; set; } = 3;
        public bool RetryAfter { get; set; }
    }

    /// <summary>
    /// What a client is built with: REST options, OAuth2 pipeline options, retry and circuit breaker.
    /// </summary>
    public class ClientDefaultsOptions
    {
        public string Name { get; set; }
        public CircuitBreakerConfig CircuitBreaker { get; set; }
        public RetryOptions Retry { get; set; }
        public RestClientOptions RestClientOptions { get; set; }
        public PipelineOptions OAuth2Options { get; set; }

        public static ClientDefaultsOptions GetDefaultOptions(string name, CircuitBreakerConfig breakerConfig, bool retry, bool retryAfter)
        {
            return new ClientDefaultsOptions
            {
                Name = name,
                CircuitBreaker = breakerConfig,
                Retry = new RetryOptions { Enabled = retry, RetryAfter = retryAfter }
            };
        }
    }

    public interface IOAuth2ClientFactory<out TClient>
    {
        TClient Create(ClientDefaultsOptions defaults);
    }

    /// <summary>
    /// Creates clients from their defaults through the derived factory's CreateBare.
    /// </summary>
    public abstract class OAuth2ClientFactoryBase<TClient> : IOAuth2ClientFactory<TClient>
    {
        protected OAuth2ClientFactoryBase(IServiceProvider services, bool twoLegged)
        {
        }

        public TClient Create(ClientDefaultsOptions defaults) =>
            CreateBare(defaults.RestClientOptions, new RestClientPipelineBuilder());

        public abstract TClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder);
    }

    public static class OAuth2ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers TClient, made by TFactory from the defaults that the gettor reads.
        /// </summary>
        public static IServiceCollection AddOAuth2ClientWithDefaults<TClient, TFactory>(this IServiceCollection services,
            Func<IServiceProvider, ClientDefaultsOptions> gettor)
            where TClient : class
            where TFactory : IOAuth2ClientFactory<TClient>
        {
            return services.AddTransient(sp => sp.GetRequiredService<TFactory>().Create(gettor(sp)));
        }
    }
}
