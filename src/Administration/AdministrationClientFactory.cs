using System;
using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// Default client factory for the Administration client.
    /// </summary>
    public class AdministrationClientFactory : OAuth2ClientFactoryBase<IAdministrationClient>, IAdministrationClientFactory
    {
        /// <summary>
        /// Creates the REST client that each AdministrationClient then owns.
        /// </summary>
        private readonly IFluentRestClientFactory _fluentRestClientFactory;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public AdministrationClientFactory(IServiceProvider services, IFluentRestClientFactory fluentRestClientFactory)
            : base(services, false)
        {
            _fluentRestClientFactory = fluentRestClientFactory;
        }

        /// <summary>
        /// Creates a new default instance or AdministrationClient class.
        /// </summary>
        public override IAdministrationClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder) =>
            new AdministrationClient(_fluentRestClientFactory.Create(builder, options));
    }
}
