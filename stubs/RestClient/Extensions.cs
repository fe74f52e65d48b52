// Replacement of the REST SDK (stubs/): argument checks and the REST services registration.
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System;

namespace Autodesk.Extensions
{
    /// <summary>
    /// Argument checks that throw the standard argument exceptions.
    /// </summary>
    public static class Check
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        public static void IsNotNullOrWhitespace(string value, string name)
        {
            IsNotNull(value, name);
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be blank.", name);
            }
        }
    }

    public static class RestServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the factory of fluent REST clients.
        /// </summary>
        public static IServiceCollection AddRestClient(this IServiceCollection services)
        {
            services.TryAddSingleton<IFluentRestClientFactory, FluentRestClientFactory>();
            return services;
        }
    }
}
