using Autodesk.Http;
using Autodesk.Http.DevPortal;
using Autodesk.Http.Fluent;
using Autodesk.Http.Pipeline;
using System;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// Default client factory for the Parameters client.
    /// </summary>
    public class ParametersClientFactory : OAuth2ClientFactoryBase<IParametersClient>, IParametersClientFactory
    {
        /// <summary>
        /// Creates the fluent REST client that each ParametersClient then owns and disposes.
        /// </summary>
        private readonly IFluentRestClientFactory _fluentRestClientFactory;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public ParametersClientFactory(IServiceProvider services, IFluentRestClientFactory fluentRestClientFactory)
            : base(services, false)
        {
            _fluentRestClientFactory = fluentRestClientFactory;
        }

        /// <summary>
        /// Creates a new default instance or ParametersClient class.
        /// </summary>
        public override IParametersClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder) =>
            new ParametersClient(_fluentRestClientFactory.Create(builder, options));
    }
}
