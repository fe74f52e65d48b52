// The host's part: reads the add-in manifest, loads the assembly it names, starts the DB application,
// then asks the schema service's active server for each type id given on the command line.
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using System.Reflection;
using System.Xml.Linq;

// The manifest sits beside the executable. Its AddIn element whose Type is "DBApplication" names
// the assembly file and the full class name to create.
string manifest = Path.Combine(AppContext.BaseDirectory, "ParametersServiceDB.addin");
// First throws InvalidOperationException when no AddIn element has that Type, so a wrong manifest
// stops the run here.
XElement addIn = XDocument.Load(manifest).Root!.Elements("AddIn").First(e => (string?)e.Attribute("Type") == "DBApplication");
Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, (string)addIn.Element("Assembly")!));
var application = (IExternalDBApplication)assembly.CreateInstance((string)addIn.Element("FullClassName")!)!;
var controlled = new ControlledApplication();
// The add-in registers its server and makes it active during OnStartup, so the registry lookup
// below has to come after this call.
Console.WriteLine($"OnStartup: {application.OnStartup(controlled)}");

SingleServerService service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ForgeSchemaService);
// The service and its active server are looked up once, and the same server answers every type id
// in the loop.
var server = (IForgeSchemaServer)service.GetServer(service.GetActiveServerId());
foreach (string typeId in args)
{
    var id = new ForgeTypeId(typeId);
    Console.WriteLine(typeId);
    Print("schema", server.GetSchema(id), schema => schema);
    // Each category id is cast to BuiltInCategory so that it prints as a name. For example,
    // ElementId 1 prints as Walls.
    Print("bindings", server.GetBindings(id), options =>
        $"categories [{string.Join(", ", options.Categories.Select(c => (BuiltInCategory)c.Value))}], " +
        $"instance {options.IsInstance}, visible {options.Visible}, group '{options.GroupTypeId.TypeId}'");
    Print("account", server.GetAccountDetails(id), name => name);
}
Console.WriteLine($"OnShutdown: {application.OnShutdown(controlled)}");

// On failure the line shows the status and then the message. TrimEnd drops the trailing space when
// the message is empty, so a SchemaDownloadResult that carries only a status prints as "  schema:
// NetworkError".
static void Print<T>(string what, ParameterDownloadResult<T> result, Func<T, string> show) =>
    Console.WriteLine(result.Status == ParameterDownloadStatus.Success
        ? $"  {what}: {show(result.Value)}"
        : $"  {what}: {result.Status} {result.Message}".TrimEnd());
