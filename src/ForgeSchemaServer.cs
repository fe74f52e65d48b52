/*
 * Acts as the schema server Revit calls for schemas, parameter bindings and account details. Each
 * of these calls builds a fresh client through its own dependency-injection container, pointed at
 * the staging or production host and given token callbacks from AdWebServicesBase. It then runs
 * the matching async Download method on the thread pool, blocks until it ends and disposes the
 * client. Finally, DownloadStatus values are translated into Revit's ParameterDownloadStatus,
 * keeping the message where the Revit result accepts one.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Microsoft.Extensions.DependencyInjection;
using ParametersServiceDB.Administration;
using ParametersServiceDB.Parameters;
using static ParametersServiceDB.Download;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ParametersServiceDB
{
    internal class ForgeSchemaServer : IForgeSchemaServer
	{


        public string GetDescription()
		{
			return "Interact with the Forge Schema Service.";
		}

		public string GetName()
		{
			return "ForgeSchemaServer";
		}

#region OAuth

		/// <summary>
		/// The host is read each time a client is made, so a switch to the staging server affects
		/// only clients built after it.
		/// </summary>
		private static string AutodeskApiHost()
		{
			if (AdWebServicesBase.GetInstance().IsUsingStagingServer())
			{
				return "developer-stg.api.autodesk.com";
			}
			return "developer.api.autodesk.com";
		}

		private static Task<string> GetToken(CancellationToken cancel)
		{
			// Fetches the token synchronously and wraps it in a completed task to fit the async
			// provider signature.
			return Task.FromResult(AdWebServicesBase.GetInstance().GetOAuth2AccessToken());
		}

		private static void RefreshToken()
		{
			// Passed to the client as its invalidate callback, so a token the client reports as
			// invalid triggers a refresh.
			AdWebServicesBase.GetInstance().RefreshOAuth2Token(true);
		}

		private IParametersClient MakeParametersClient()
		{
			var serviceCollection = new ServiceCollection();
			string host = AutodeskApiHost();

			// The options must be configured before the container is built; the three-legged
			// registration checks that the host options and both token callbacks are set.
			serviceCollection.Configure<ParametersThreeLeggedOptions>(opt =>
			{
				opt.RestClientOptions.Host = new()
				{
					Host = host,
					Path = "parameters/v1",
					Scheme = "https"
				};

				opt.DesktopTokenProvider = GetToken;
				opt.DesktopTokenInvalidate = RefreshToken;
			});

			serviceCollection.AddParametersClientThreeLegged();

			ServiceProvider serviceProvider = serviceCollection.BuildServiceProvider();
			return serviceProvider.GetService<IParametersClient>();
		}

		private IAdministrationClient MakeAdministrationClient()
		{
			var serviceCollection = new ServiceCollection();
			string host = AutodeskApiHost();

			serviceCollection.Configure<AdministrationThreeLeggedOptions>(opt =>
			{
				opt.RestClientOptions.Host = new()
				{
					Host = host,
					Path = "bim360/admin/v1",
					Scheme = "https"
				};

				opt.DesktopTokenProvider = GetToken;
				opt.DesktopTokenInvalidate = RefreshToken;
			});

			serviceCollection.AddAdministrationClientThreeLegged();

			ServiceProvider serviceProvider = serviceCollection.BuildServiceProvider();
			return serviceProvider.GetService<IAdministrationClient>();
		}

		private static ParameterDownloadStatus ConvertStatus(DownloadStatus status)
		{
			// A bad request maps to InvalidOptions, and any status not listed falls back to
			// NetworkError.
			switch (status)
			{
				case DownloadStatus.AccessDenied:
					return ParameterDownloadStatus.AccessDenied;
				case DownloadStatus.BadRequest:
					return ParameterDownloadStatus.InvalidOptions;
				case DownloadStatus.NetworkError:
					return ParameterDownloadStatus.NetworkError;
				case DownloadStatus.NotFound:
					return ParameterDownloadStatus.ResourceNotFound;
				case DownloadStatus.ServerError:
					return ParameterDownloadStatus.ServerError;
				case DownloadStatus.Success:
					return ParameterDownloadStatus.Success;
				case DownloadStatus.Unauthenticated:
					return ParameterDownloadStatus.Unauthenticated;
				default:
					return ParameterDownloadStatus.NetworkError;
			}
		}

#endregion // OAuth

#region Revit API Overridden methods


		public SchemaDownloadResult GetSchema(ForgeTypeId typeId)
		{
			using (IParametersClient client = MakeParametersClient())
			{
				// Task.Run puts the async download on the thread pool, so its continuations do not
				// need the calling thread while Wait blocks it.
				Task<SchemaDownloadResult> task = Task.Run(async () =>
				{
					DownloadResult<string> result = await Download.GetSchema(client, typeId.TypeId);
					if (result.Status == DownloadStatus.Success)
					{
						return new SchemaDownloadResult(result.Result);
					}
					return new SchemaDownloadResult(ConvertStatus(result.Status));
				});

				// Waiting inside the using block keeps the client alive until the download
				// finishes; Download catches every exception, so the task completes with a result.
				task.Wait();
				return task.Result;
			}
		}

		private static ISet<ElementId> ConvertCategoryTypeIds(List<string> categoryTypeIds)
		{
			HashSet<ElementId> categories = new HashSet<ElementId>();

			foreach (string category in categoryTypeIds)
			{
				ForgeTypeId categoryTypeId = new ForgeTypeId(category);
				// Categories that are not built in are dropped, and the set removes duplicates.
				if (Category.IsBuiltInCategory(categoryTypeId))
				{
					categories.Add(new ElementId(Category.GetBuiltInCategory(categoryTypeId)));
				}
			}

			return categories;
		}

		private static ForgeTypeId ConvertGroupTypeId(string groupTypeId)
		{
			ForgeTypeId value = new ForgeTypeId(groupTypeId);
			// Any group that is not built in becomes an empty ForgeTypeId.
			if (ParameterUtils.IsBuiltInGroup(value))
			{
				return value;
			}
			return new ForgeTypeId();
		}

		public BindingsDownloadResult GetBindings(ForgeTypeId typeId)
		{
			using (IParametersClient client = MakeParametersClient())
			{
				Task<BindingsDownloadResult> task = Task.Run(async () =>
				{
					DownloadResult<DownloadOptions> result = await Download.GetBindings(client, typeId.TypeId);
					if (result.Status == DownloadStatus.Success)
					{
						ParameterDownloadOptions options = new ParameterDownloadOptions
						(
							ConvertCategoryTypeIds(result.Result.CategoryTypeIds),
							result.Result.IsInstance,
							result.Result.Visible,
							ConvertGroupTypeId(result.Result.GroupTypeId)
						);

						return new BindingsDownloadResult(options);
					}
					// On failure the Download message is passed along with the converted status.
					return new BindingsDownloadResult(ConvertStatus(result.Status), result.Message);
				});

				task.Wait();
				return task.Result;
			}

		}

		public AccountDownloadResult GetAccountDetails(ForgeTypeId typeId)
		{
			using (IAdministrationClient client = MakeAdministrationClient())
			{
				Task<AccountDownloadResult> task = Task.Run(async () =>
				{
					DownloadResult<string> result = await Download.GetAccountDetails(client, typeId.TypeId);
					if (result.Status == DownloadStatus.Success)
					{
						return new AccountDownloadResult(result.Result);
					}

					return new AccountDownloadResult(ConvertStatus(result.Status), result.Message);
				});

				task.Wait();
				return task.Result;
			}
		}

		public Guid GetServerId()
		{
			return new Guid("298E3F16-2CA1-42EE-AF77-07503E80046F");
		}

		public ExternalServiceId GetServiceId()
		{
			return ExternalServices.BuiltInExternalServices.ForgeSchemaService;
		}

		public string GetVendorId()
		{
			return "JALRANIX";
		}

		#endregion // Revit API Overridden
	}
}
