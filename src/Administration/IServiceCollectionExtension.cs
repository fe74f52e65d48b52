using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.DevPortal;
using Autodesk.Http.OAuth;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Http.Pipeline;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using System;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// CommonServices
    /// </summary>
    public static class IServiceCollectionExtension
    {       
        /// <summary>
        /// Adds and registers services for the IAdministrationService.
        /// </summary>
        /// <param name="services">Service collection to register into.</param>
        /// <returns>Return the provided IServiceCollection.</returns>
        public static IServiceCollection AddAdministrationClient(
            this IServiceCollection services)
        {
            // Check parameters
            Check.IsNotNull(services, nameof(services));

            // Register service
            services.AddRestClient();                                 // Register the REST services manager.
            // TryAdd keeps any factory that was registered earlier, so calling this more than once
            // is harmless.
            services.TryAddSingleton<IAdministrationClientFactory, AdministrationClientFactory>();

            return services;
        }

        /// <summary>
        /// Adds and registers services for the IAdministrationService for three-legged users to use.
        /// </summary>
        /// <param name="services">Service collection to register into.</param>
        /// <returns>Return the provided IServiceCollection.</returns>
        public static IServiceCollection AddAdministrationClientThreeLegged(
            this IServiceCollection services)
        {
            // Check parameters
            Check.IsNotNull(services, nameof(services));

            // The options are read lazily, when the client defaults are first resolved, not at
            // registration time.
            return AddAdministrationClientDefault(services, (sp) =>
            {
                // Get options
                var opts = sp.GetRequiredService<IOptions<AdministrationThreeLeggedOptions>>().Value;

                // Check options
                Check.IsNotNull(opts.RestClientOptions, nameof(opts.RestClientOptions));
                // Both delegates are required because the desktop signer needs both to obtain and
                // to invalidate tokens.
                Check.IsNotNull(opts.DesktopTokenProvider, nameof(opts.DesktopTokenProvider));
                Check.IsNotNull(opts.DesktopTokenInvalidate, nameof(opts.DesktopTokenInvalidate));

                // Construct the  desktop request signer implementation
                opts.RestClientOptions.Authorization.SignerType = RequestSignerType.Receiver;
                // This overwrites any signer already present in the options with the desktop token
                // signer.
                opts.RestClientOptions.Authorization.CustomSigner = new DesktopRequestSigner(
                    opts.DesktopTokenProvider, opts.DesktopTokenInvalidate);

                // Construct defaults
                return GetDefaultAdministrationOptions(opts.RestClientOptions,
                    null, opts.Retries, opts.CircuitBreaker, opts.RetryAfter);
            });
        }

        /// <summary>
        /// Helper method to register a Administration Client with a set of DI defaults.
        /// The same service should be called to register both a single-leg or three-legged client.
        /// </summary>
        /// <remarks>The gettor must not supply a signing implementation, that is authloaded.</remarks>
        private static IServiceCollection AddAdministrationClientDefault(
           this IServiceCollection services, Func<IServiceProvider, ClientDefaultsOptions> gettor)
        {
            // Check parameters
            Check.IsNotNull(services, nameof(services));

            // Registers the base services first so the OAuth2 defaults can resolve the factory.
            return services
                .AddAdministrationClient()
                .AddOAuth2ClientWithDefaults<IAdministrationClient, IAdministrationClientFactory>(gettor);
        }

        /// <summary>
        /// Constructs setting defaults from the standard options template.
        /// </summary>
        private static ClientDefaultsOptions GetDefaultAdministrationOptions(
            RestClientOptions restClientOptions, PipelineOptions oauthOptions,
            int retries, CircuitBreakerConfig breakerConfig, bool addRetryAfterSupport)
        {
            // A retries value of zero or less disables the retry policy instead of configuring
            // zero retries.
            var result = ClientDefaultsOptions.GetDefaultOptions(nameof(IAdministrationClient),
                breakerConfig, retries > 0, addRetryAfterSupport);

            if (retries > 0)
            {
                result.Retry.Retries = retries;
            }

            // Override values
            result.RestClientOptions = restClientOptions;
            // The three-legged path passes null here, because signing comes from the custom signer
            // instead.
            result.OAuth2Options = oauthOptions;
            return result;
        }
    }
}
