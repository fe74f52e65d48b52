using Autodesk.Http.DevPortal;

namespace ParametersServiceDB.Administration
{
    /// <summary>
    /// Factory through which the service collection creates Administration clients.
    /// </summary>
    public interface IAdministrationClientFactory : IOAuth2ClientFactory<IAdministrationClient>
    {
    }
}
