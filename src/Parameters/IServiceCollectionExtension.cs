namespace ParametersServiceDB.Parameters;

using System;
using Autodesk.Extensions;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.OAuth.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

///<summary>
///       Provides extension methods for registering SDK clients in the dependency injection container.
///</summary>
public static class IServiceCollectionExtension
{
	///<summary>
	///Adds the Parameters client without OAuth to the specified IServiceCollection instance.
	///</summary>
	///<param name="services">The service to add.</param>
	///<returns>An IServiceCollection that can be used to register more services.</returns>
	public static IServiceCollection AddParametersClient(this IServiceCollection services)
	{
		Check.IsNotNull(services, nameof(services));
		services.AddRestClient();
		services.TryAddSingleton<IParametersClientFactory, ParametersClientFactory>();
		return services;
	}

	/// <summary>
	/// Adds the Parameters client with 3-legged OAuth to the specified IServiceCollection instance.
	/// </summary>
	/// <param name="services">The service to add.</param>
	/// <returns>An IServiceCollection that can be used to register more services.</returns>
	public static IServiceCollection AddParametersClientThreeLegged(this IServiceCollection services)
	{
		// Options are resolved lazily from the container, so they must be configured before the
		// client is first requested.
		Check.IsNotNull(services, nameof(services));
		return services.AddParametersClientDefault(sp =>
		{
			var options = sp.GetRequiredService<IOptions<ParametersThreeLeggedOptions>>().Value;
			Check.IsNotNull(options.RestClientOptions, nameof(options.RestClientOptions));
			Check.IsNotNull(options.DesktopTokenProvider, nameof(options.DesktopTokenProvider));
			Check.IsNotNull(options.DesktopTokenInvalidate, nameof(options.DesktopTokenInvalidate));
			// Requests are signed with the desktop token callbacks rather than a built-in OAuth
			// flow.
			options.RestClientOptions.Authorization.SignerType = RequestSignerType.Custom;
			options.RestClientOptions.Authorization.CustomSigner = new DesktopRequestSigner(options.DesktopTokenProvider, options.DesktopTokenInvalidate);
			// No separate OAuth pipeline options are given, since signing is handled by the custom
			// signer.
			return GetDefaultParametersOptions(options.RestClientOptions, null, options.Retries, options.CircuitBreaker, options.RetryAfter);
		});
	}

	private static IServiceCollection AddParametersClientDefault(this IServiceCollection services, Func<IServiceProvider, ClientDefaultsOptions> gettor)
	{
		Check.IsNotNull(services, nameof(services));
		// Registers the plain client first, then wraps it with OAuth defaults built from the
		// supplied options.
		return services
			.AddParametersClient()
			.AddOAuth2ClientWithDefaults<IParametersClient, IParametersClientFactory>(gettor);
	}

	private static ClientDefaultsOptions GetDefaultParametersOptions(
		RestClientOptions restClientOptions,
		PipelineOptions oauthOptions,
		int retries,
		Autodesk.Http.CircuitBreaker.CircuitBreakerConfig breakerConfig,
		bool addRetryAfterSupport)
	{
		// Retry is enabled only for a positive retry count; zero or negative disables it and keeps
		// the default count untouched.
		var result = ClientDefaultsOptions.GetDefaultOptions(nameof(IParametersClient), breakerConfig, retries > 0, addRetryAfterSupport);
		if (retries > 0)
		{
			result.Retry.Retries = retries;
		}

		result.RestClientOptions = restClientOptions;
		result.OAuth2Options = oauthOptions;
		return result;
	}
}
