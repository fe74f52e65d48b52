using Autodesk.Http.DevPortal;

namespace ParametersServiceDB.Parameters
{
    /// <summary>
    /// Factory through which the service collection creates Parameters clients.
    /// </summary>
    public interface IParametersClientFactory : IOAuth2ClientFactory<IParametersClient>
    {
    }
}
