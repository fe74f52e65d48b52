/*
 * Builds the shared test environment. The constructor writes the data to a temp file, runs the
 * WebService assembly's entry point on a background task, and polls until the service answers. It
 * then sets API_ORIGIN and API_TOKEN and runs the add-in's OnStartup, after which the active
 * server is read from the registry. Origin is static, so one port is chosen per test run and
 * shared by every test. Responder is a separate minimal listener used for failures that the
 * service does not produce.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace ParametersServiceDB.Tests;

/// <summary>
/// Starts the web API replacement on a free loopback port with the data below, points the add-in
/// at it (API_ORIGIN, API_TOKEN) and starts the add-in as the host does.
/// </summary>
public sealed class ServiceFixture
{
    public const string Account = "0f1e2d3c-4b5a-4697-8877-66554433aa11";
    public const string Token = "test-token";
    public static readonly string Origin = "http://127.0.0.1:" + FreePort();

    /// <summary>
    /// Parameter a has walls plus a custom category, an instance association, is visible and has a
    /// built-in group. Parameter b has no categories, the TYPE association, is hidden and has a
    /// custom group. Categories c1 and c3 and group g2 are bindable.
    /// </summary>
    private const string Data = """
    {
      "accounts": [ { "id": "0F1E2D3C-4B5A-4697-8877-66554433AA11", "name": "Test Account", "collections": { "0f1e2d3c-4b5a-4697-8877-66554433aa11": [
        { "typeId": "p.0f1e2d3c4b5a4697887766554433aa11:a-1.0.0", "metadata": [
          { "id": "categories", "value": [ { "id": "category:walls-1.0.0" }, { "id": "category:custom-1.0.0" } ] },
          { "id": "instanceTypeAssociation", "value": "instance" }, { "id": "isHidden", "value": false },
          { "id": "group", "value": { "id": "group:identityData-1.0.0" } } ] },
        { "typeId": "p.0f1e2d3c4b5a4697887766554433aa11:b-1.0.0", "metadata": [
          { "id": "instanceTypeAssociation", "value": "TYPE" }, { "id": "isHidden", "value": true },
          { "id": "group", "value": { "id": "group:custom-1.0.0" } } ] } ] } } ],
      "categories": [ { "typeId": "c1", "bindable": true }, { "typeId": "c2", "bindable": false }, { "typeId": "c3", "bindable": true } ],
      "groups": [ { "typeId": "g1", "bindable": false }, { "typeId": "g2", "bindable": true } ]
    }
    """;

    public ServiceFixture()
    {
        string dataFile = Path.GetTempFileName();
        File.WriteAllText(dataFile, Data);
        MethodInfo entry = Assembly.Load("WebService").EntryPoint;
        // The service is given the same token that API_TOKEN is set to below, so the add-in's
        // requests are accepted.
        string[] args = { "--urls", Origin, "--data", dataFile, "--token", Token, "--Logging:LogLevel:Default=Warning" };
        // The entry point is invoked on a background task because it keeps running while it
        // serves.
        Task.Run(() => entry.Invoke(null, new object[] { args }));
        WaitForService();
        Environment.SetEnvironmentVariable("API_ORIGIN", Origin);
        Environment.SetEnvironmentVariable("API_TOKEN", Token);

        StartupResult = Application.OnStartup(new ControlledApplication());
        SingleServerService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ForgeSchemaService);
        Server = (IForgeSchemaServer)service.GetServer(service.GetActiveServerId());
    }

    /// <summary>
    /// The property initializer runs before the constructor body, so Application already exists
    /// when OnStartup is called on it.
    /// </summary>
    public Application Application { get; } = new Application();
    public ExternalDBApplicationResult StartupResult { get; }
    public IForgeSchemaServer Server { get; }

    public static int FreePort()
    {
        // Port 0 makes the operating system choose a free loopback port, which is read and then
        // released.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static void WaitForService()
    {
        using var client = new HttpClient();
        // Any HTTP answer counts as ready, even an error status, because GetAsync only throws when
        // the connection fails. The wait polls every 100 ms. After 30 seconds the filter stops
        // matching and the AggregateException escapes from the constructor.
        for (DateTime end = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
        {
            try
            {
                client.GetAsync(Origin).Wait();
                return;
            }
            catch (AggregateException) when (DateTime.UtcNow < end)
            {
            }
        }
    }
}

/// <summary>
/// Answers every request on a free loopback port with the status and body last set, for the
/// failures that the web API replacement does not give.
/// </summary>
public sealed class Responder : IDisposable
{
    private readonly HttpListener listener = new HttpListener();

    public Responder()
    {
        Origin = "http://127.0.0.1:" + ServiceFixture.FreePort();
        listener.Prefixes.Add(Origin + "/");
        listener.Start();
        // The loop reads Status and Body on each request, so they can be set or changed after
        // construction. It runs until Dispose closes the listener.
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                context.Response.StatusCode = Status;
                byte[] body = Encoding.UTF8.GetBytes(Body);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    public string Origin { get; }
    public int Status { get; set; }
    public string Body { get; set; } = string.Empty;

    public void Dispose() => listener.Close();
}
