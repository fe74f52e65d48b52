// Stand-in for the host application's API (stubs/): only what the add-in and the host's part use.
using Autodesk.Revit.DB.ExternalService;
using System;
using System.Collections.Generic;

namespace Autodesk.Revit
{
    /// <summary>
    /// Stand-in for the host's sign-in service: the access token is the API_TOKEN setting, blank
    /// (signed out) when unset.
    /// </summary>
    public class AdWebServicesBase
    {
        private static readonly AdWebServicesBase instance = new AdWebServicesBase();

        public static AdWebServicesBase GetInstance() => instance;

        public bool IsUsingStagingServer() => false;

        public string GetOAuth2AccessToken() => Environment.GetEnvironmentVariable("API_TOKEN") ?? string.Empty;

        public void RefreshOAuth2Token(bool force)
        {
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
    }
}

namespace Autodesk.Revit.DB
{
    public enum ExternalDBApplicationResult
    {
        Succeeded,
        Failed
    }

    public interface IExternalDBApplication
    {
        ExternalDBApplicationResult OnStartup(ApplicationServices.ControlledApplication application);
        ExternalDBApplicationResult OnShutdown(ApplicationServices.ControlledApplication application);
    }

    public record ForgeTypeId(string TypeId)
    {
        public ForgeTypeId() : this(string.Empty)
        {
        }
    }

    /// <summary>
    /// Revit's own BuiltInCategory members are negative OST_ values and there are far more of them.
    /// This stub has only three, with small positive values.
    /// </summary>
    public enum BuiltInCategory : long
    {
        Walls = 1,
        Doors = 2,
        Windows = 3
    }

    public record ElementId(long Value)
    {
        public ElementId(BuiltInCategory category) : this((long)category)
        {
        }
    }

    /// <summary>
    /// A few built-in categories keyed by type id; other ids are not built in.
    /// </summary>
    public static class Category
    {
        private static readonly Dictionary<string, BuiltInCategory> builtIn = new Dictionary<string, BuiltInCategory>
        {
            ["category:walls-1.0.0"] = BuiltInCategory.Walls,
            ["category:doors-1.0.0"] = BuiltInCategory.Doors,
            ["category:windows-1.0.0"] = BuiltInCategory.Windows
        };

        public static bool IsBuiltInCategory(ForgeTypeId typeId) => builtIn.ContainsKey(typeId.TypeId ?? string.Empty);

        /// <summary>
        /// In this stub, an id that is not one of the three built-in keys throws
        /// KeyNotFoundException from the dictionary. Revit throws ArgumentException for an id that
        /// is not a built-in category.
        /// </summary>
        public static BuiltInCategory GetBuiltInCategory(ForgeTypeId typeId) => builtIn[typeId.TypeId];
    }

    /// <summary>
    /// A few built-in parameter groups keyed by type id; other ids are not built in.
    /// </summary>
    public static class ParameterUtils
    {
        private static readonly HashSet<string> builtInGroups = new HashSet<string>
        {
            "group:identityData-1.0.0",
            "group:dimensions-1.0.0",
            "group:constraints-1.0.0"
        };

        public static bool IsBuiltInGroup(ForgeTypeId groupTypeId) => builtInGroups.Contains(groupTypeId.TypeId ?? string.Empty);
    }

    public enum ParameterDownloadStatus
    {
        Success,
        AccessDenied,
        InvalidOptions,
        NetworkError,
        ResourceNotFound,
        ServerError,
        Unauthenticated
    }

    public class ParameterDownloadOptions
    {
        public ParameterDownloadOptions(ISet<ElementId> categories, bool isInstance, bool visible, ForgeTypeId groupTypeId)
        {
            Categories = categories;
            IsInstance = isInstance;
            Visible = visible;
            GroupTypeId = groupTypeId;
        }

        public ISet<ElementId> Categories { get; }
        public bool IsInstance { get; }
        public bool Visible { get; }
        public ForgeTypeId GroupTypeId { get; }
    }

    /// <summary>
    /// A download's status and message, and its value on success.
    /// </summary>
    public abstract class ParameterDownloadResult<T>
    {
        protected ParameterDownloadResult(T value)
        {
            Value = value;
        }

        protected ParameterDownloadResult(ParameterDownloadStatus status, string message)
        {
            Status = status;
            Message = message;
        }

        public ParameterDownloadStatus Status { get; }
        public string Message { get; } = string.Empty;
        public T Value { get; }
    }

    public class SchemaDownloadResult : ParameterDownloadResult<string>
    {
        public SchemaDownloadResult(string schema) : base(schema)
        {
        }

        public SchemaDownloadResult(ParameterDownloadStatus status) : base(status, string.Empty)
        {
        }
    }

    public class BindingsDownloadResult : ParameterDownloadResult<ParameterDownloadOptions>
    {
        public BindingsDownloadResult(ParameterDownloadOptions options) : base(options)
        {
        }

        public BindingsDownloadResult(ParameterDownloadStatus status, string message) : base(status, message)
        {
        }
    }

    public class AccountDownloadResult : ParameterDownloadResult<string>
    {
        public AccountDownloadResult(string accountName) : base(accountName)
        {
        }

        public AccountDownloadResult(ParameterDownloadStatus status, string message) : base(status, message)
        {
        }
    }
}

namespace Autodesk.Revit.DB.ExternalService
{
    public record ExternalServiceId(Guid Guid);

    public static class ExternalServices
    {
        public static class BuiltInExternalServices
        {
            public static readonly ExternalServiceId ForgeSchemaService = new ExternalServiceId(new Guid("6C0BB1D6-3AD4-4B8D-9E4D-2D1A0B4B7C21"));
        }
    }

    public interface IExternalServer
    {
        string GetDescription();
        string GetName();
        Guid GetServerId();
        ExternalServiceId GetServiceId();
        string GetVendorId();
    }

    /// <summary>
    /// The server that the host asks for a parameter's schema, bindings and owner account.
    /// </summary>
    public interface IForgeSchemaServer : IExternalServer
    {
        SchemaDownloadResult GetSchema(ForgeTypeId typeId);
        BindingsDownloadResult GetBindings(ForgeTypeId typeId);
        AccountDownloadResult GetAccountDetails(ForgeTypeId typeId);
    }

    /// <summary>
    /// A service that routes every request to its one active server.
    /// </summary>
    public class SingleServerService
    {
        private readonly Dictionary<Guid, IExternalServer> servers = new Dictionary<Guid, IExternalServer>();
        private Guid activeServerId;

        public void AddServer(IExternalServer server) => servers[server.GetServerId()] = server;

        public IExternalServer GetServer(Guid serverId) => servers.TryGetValue(serverId, out var server) ? server : null;

        public void SetActiveServer(Guid serverId) => activeServerId = serverId;

        public Guid GetActiveServerId() => activeServerId;
    }

    public static class ExternalServiceRegistry
    {
        private static readonly SingleServerService forgeSchemaService = new SingleServerService();

        /// <summary>
        /// Only the schema service is known here, and every other id gives null. Revit's registry
        /// serves many built-in services.
        /// </summary>
        public static SingleServerService GetService(ExternalServiceId serviceId) =>
            serviceId == ExternalServices.BuiltInExternalServices.ForgeSchemaService ? forgeSchemaService : null;
    }
}
