/*
 * Registers a ForgeSchemaServer with Revit's schema external service at startup and makes it the
 * active server; shutdown does nothing.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;

namespace ParametersServiceDB
{
    public class Application : IExternalDBApplication
	{
		private ForgeSchemaServer server = null;
		public ExternalDBApplicationResult OnStartup(ControlledApplication application)
		{
            server = new ForgeSchemaServer();

			// Startup fails when the service looked up by the server's own service id is not a
			// single-server service.
			if (ExternalServiceRegistry.GetService(server.GetServiceId()) is SingleServerService parametersService)
			{
				parametersService.AddServer(server);
				parametersService.SetActiveServer(server.GetServerId());
				return ExternalDBApplicationResult.Succeeded;
			}

			return ExternalDBApplicationResult.Failed;
		}

		public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
		{
			return ExternalDBApplicationResult.Succeeded;
		}
	}
}
