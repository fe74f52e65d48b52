using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using System;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// Serializable startup options for the Administration client.
    /// This class must not have any dependencies on DI/IServiceProvider and must be JSON compatible.
    /// </summary>
    /// <remarks>The signer must be set but will be replaced at construction.</remarks>
    public abstract class AdministrationSharedOptions
    {
        /// <summary>
        /// Name of the Circuit Breaker.
        /// V2 Administration Circuit Breaker Name - used for Polly Circuit Breaker
        /// </summary>
        public static readonly string AdministrationCircuitBreakerName = "DefaultAdministrationCircuitBreaker";

        /// <summary>
        /// Base REST service client options.
        /// </summary>
        public RestClientOptions RestClientOptions { get; set; } = new RestClientOptions();

        /// <summary>
        /// Default number of retries to try.
        /// </summary>
        public int Retries { get; set; } = 3;

        /// <summary>
        /// Add the Retry-After header setting to the request policy when initializing the middleware policies.
        /// </summary>
        public bool RetryAfter { get; set; } = true;

        /// <summary>
        /// Construct base shared options.
        /// </summary>
        protected AdministrationSharedOptions()
        {
            // Set to an obviously bogus breaker setting as a placeholder, so the settings can be overridden
            CircuitBreaker = new CircuitBreakerConfig
            {
                DurationOfBreak = TimeSpan.FromSeconds(15),
                FailureThreshold = 0.6,
                MinimumThroughput = 16,
                Name = AdministrationCircuitBreakerName,
                SamplingWindow = TimeSpan.FromSeconds(13)
            };
        }

        /// <summary>
        /// Gets or sets the Circuit breaker config.
        /// </summary>
        public CircuitBreakerConfig CircuitBreaker { get; set; }
    }
}
