/*
 * Tests the add-in's schema server end to end through one shared ServiceFixture, so a single web
 * API replacement and a single started add-in serve every test in the class. Lookups of schema,
 * bindings and account details are checked for both found and unknown ids. The listing test builds
 * its own Parameters client through the service collection. Failure mapping is checked by pointing
 * API_ORIGIN at a Responder that answers with a chosen status and body, and sign-in failures are
 * checked by changing API_TOKEN. These tests change process-wide environment variables, so they
 * rely on xUnit running one class's tests one at a time.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using ParametersServiceDB.Parameters;
using ParametersServiceDB.Parameters.Entities;
using Xunit;

namespace ParametersServiceDB.Tests;

public class AddInTests : IClassFixture<ServiceFixture>
{
    /// <summary>
    /// ParameterA and ParameterB carry the fixture's account id without dashes. UnknownAccount's
    /// account part matches no account in the fixture data.
    /// </summary>
    private const string ParameterA = "p.0f1e2d3c4b5a4697887766554433aa11:a-1.0.0";
    private const string ParameterB = "p.0f1e2d3c4b5a4697887766554433aa11:b-1.0.0";
    private const string UnknownAccount = "p.11111111222233334444555555555555:a-1.0.0";

    private readonly ServiceFixture fixture;
    private readonly IForgeSchemaServer server;

    public AddInTests(ServiceFixture fixture)
    {
        this.fixture = fixture;
        server = fixture.Server;
    }

    /// <summary>
    /// Sets an environment variable only for the duration of the action and restores the earlier
    /// value even when an assertion throws, so later tests see the fixture's settings again.
    /// Passing null removes the variable.
    /// </summary>
    private static void WithSetting(string name, string value, Action action)
    {
        string saved = Environment.GetEnvironmentVariable(name);
        Environment.SetEnvironmentVariable(name, value);
        try
        {
            action();
        }
        finally
        {
            Environment.SetEnvironmentVariable(name, saved);
        }
    }

    [Fact]
    public void StartupRegistersTheActiveServer()
    {
        Assert.Equal(ExternalDBApplicationResult.Succeeded, fixture.StartupResult);
        // The active server's type comes from the assembly that holds Application, which shows
        // that OnStartup registered the add-in's own server.
        Assert.Same(typeof(Application).Assembly, server.GetType().Assembly);
        // Shutdown is expected to succeed even when it is given a null ControlledApplication.
        Assert.Equal(ExternalDBApplicationResult.Succeeded, fixture.Application.OnShutdown(null));
    }

    [Fact]
    public void SchemaIsTheStoredJsonOrResourceNotFound()
    {
        SchemaDownloadResult found = server.GetSchema(new ForgeTypeId(ParameterA));
        Assert.Equal(ParameterDownloadStatus.Success, found.Status);
        Assert.Equal(ParameterA, (string)JObject.Parse(found.Value)["typeId"]);
        Assert.Equal(ParameterDownloadStatus.ResourceNotFound, server.GetSchema(new ForgeTypeId(ParameterA + "x")).Status);
        // A blank id gives ResourceNotFound, the same status as an unknown id, and no exception.
        Assert.Equal(ParameterDownloadStatus.ResourceNotFound, server.GetSchema(new ForgeTypeId(" ")).Status);
    }

    [Fact]
    public void BindingsKeepBuiltInCategoriesAndReadTheMetadata()
    {
        // The 32-character account id only finds the collection once it has been given dashes.
        ParameterDownloadOptions a = server.GetBindings(new ForgeTypeId(ParameterA)).Value;
        // The fixture gives parameter a both walls and category:custom-1.0.0. Only walls is in
        // Category's built-in table, so the custom category is dropped.
        Assert.Equal(new[] { new ElementId(BuiltInCategory.Walls) }, a.Categories);
        Assert.True(a.IsInstance);
        Assert.True(a.Visible);
        Assert.Equal(new ForgeTypeId("group:identityData-1.0.0"), a.GroupTypeId);

        ParameterDownloadOptions b = server.GetBindings(new ForgeTypeId(ParameterB)).Value;
        // Parameter b has no categories entry in its metadata, so its category set comes back
        // empty rather than failing.
        Assert.Empty(b.Categories);
        Assert.False(b.IsInstance);
        Assert.False(b.Visible);
        // Parameter b's "TYPE" association gives IsInstance false and its isHidden true gives
        // Visible false. Its group:custom-1.0.0 is not a built-in group, so GroupTypeId falls back
        // to an empty ForgeTypeId.
        Assert.Equal(new ForgeTypeId(), b.GroupTypeId);

        Assert.Equal(ParameterDownloadStatus.ResourceNotFound, server.GetBindings(new ForgeTypeId(ParameterA + "x")).Status);
    }

    [Fact]
    public void AccountIsTheOwnersNameOrResourceNotFound()
    {
        Assert.Equal("Test Account", server.GetAccountDetails(new ForgeTypeId(ParameterA)).Value);
        // The account part of UnknownAccount has no entry among the accounts, so the owner lookup
        // reports ResourceNotFound.
        Assert.Equal(ParameterDownloadStatus.ResourceNotFound, server.GetAccountDetails(new ForgeTypeId(UnknownAccount)).Status);
    }

    [Fact]
    public async Task ListingsHonourOffsetLimitAndBindable()
    {
        var services = new ServiceCollection();
        services.Configure<ParametersThreeLeggedOptions>(opt =>
        {
            // The host api.invalid is never contacted, because the fixture's API_ORIGIN replaces
            // the scheme, host and port. Only the path parameters/v1 is kept.
            opt.RestClientOptions.Host = new() { Host = "api.invalid", Path = "parameters/v1", Scheme = "https" };
            opt.DesktopTokenProvider = _ => Task.FromResult(ServiceFixture.Token);
            opt.DesktopTokenInvalidate = () => { };
        });
        using IParametersClient client = services.AddParametersClientThreeLegged().BuildServiceProvider().GetRequiredService<IParametersClient>();

        // With the bindable filter only c1 and c3 remain, so TotalResults is 2. An offset of 1
        // skips c1 and a limit of 1 returns only c3.
        CategoriesPage categories = (await client.ListCategories(1, 1, true)).Body;
        Assert.Equal(new[] { "c3" }, categories.Results.Select(c => c.TypeId));
        Assert.Equal(2, categories.Pagination.TotalResults);
        // With FilterBindable false, the non-bindable g1 is listed along with g2.
        GroupsPage groups = (await client.ListGroups(new ListBindingsRequest { FilterBindable = false })).Body;
        Assert.Equal(new[] { "g1", "g2" }, groups.Results.Select(g => g.TypeId));
    }

    [Fact]
    public void WrongOrMissingTokenIsUnauthenticated()
    {
        // "wrong" is a token the service rejects. Null removes API_TOKEN, so the host stub hands
        // out a blank token and no usable token can be had. The schema call reports these cases as
        // NetworkError, while bindings and account report Unauthenticated.
        foreach (string token in new[] { "wrong", null })
        {
            WithSetting("API_TOKEN", token, () =>
            {
                Assert.Equal(ParameterDownloadStatus.NetworkError, server.GetSchema(new ForgeTypeId(ParameterA)).Status);
                Assert.Equal(ParameterDownloadStatus.Unauthenticated, server.GetBindings(new ForgeTypeId(ParameterA)).Status);
                Assert.Equal(ParameterDownloadStatus.Unauthenticated, server.GetAccountDetails(new ForgeTypeId(ParameterA)).Status);
            });
        }
    }

    /// <summary>
    /// Each row traces one case. The message comes from detail, else developerMessage, else
    /// message. A 401 with a detail becomes AccessDenied and one without becomes Unauthenticated.
    /// An empty body gives "No response body". A "null" body falls back to the reason phrase, and
    /// "&lt;html&gt;" gives the parse failure text.
    /// </summary>
    [Theory]
    [InlineData(401, """{"detail":"no access","developerMessage":"x"}""", ParameterDownloadStatus.AccessDenied, "no access")]
    [InlineData(401, """{"developerMessage":"expired"}""", ParameterDownloadStatus.Unauthenticated, "expired")]
    [InlineData(400, """{"message":"bad id"}""", ParameterDownloadStatus.ResourceNotFound, "bad id")]
    [InlineData(404, """{"detail":"gone"}""", ParameterDownloadStatus.ResourceNotFound, "gone")]
    [InlineData(500, """{"developerMessage":"boom"}""", ParameterDownloadStatus.ServerError, "boom")]
    [InlineData(503, "", ParameterDownloadStatus.NetworkError, "No response body")]
    [InlineData(500, "null", ParameterDownloadStatus.ServerError, "Internal Server Error")]
    [InlineData(500, "<html>", ParameterDownloadStatus.ServerError, "Failed to parse response body")]
    public void BindingsFailuresMapAsTheBodySays(int status, string body, ParameterDownloadStatus expected, string message)
    {
        // The object initializer sets Status and Body after the Responder's loop has started,
        // which works because the loop reads them on every request.
        using var responder = new Responder { Status = status, Body = body };
        WithSetting("API_ORIGIN", responder.Origin, () =>
        {
            BindingsDownloadResult result = server.GetBindings(new ForgeTypeId(ParameterA));
            Assert.Equal(expected, result.Status);
            Assert.Equal(message, result.Message);
        });
    }

    /// <summary>
    /// The same HTTP status maps differently per call. For example, 400 is InvalidOptions for the
    /// schema but NetworkError for the account.
    /// </summary>
    [Theory]
    [InlineData(400, ParameterDownloadStatus.InvalidOptions, ParameterDownloadStatus.NetworkError)]
    [InlineData(403, ParameterDownloadStatus.NetworkError, ParameterDownloadStatus.AccessDenied)]
    [InlineData(500, ParameterDownloadStatus.NetworkError, ParameterDownloadStatus.ServerError)]
    public void SchemaAndAccountFailuresMapAsTheCodeSays(int status, ParameterDownloadStatus schema, ParameterDownloadStatus account)
    {
        using var responder = new Responder { Status = status, Body = """{"detail":"failed"}""" };
        WithSetting("API_ORIGIN", responder.Origin, () =>
        {
            Assert.Equal(schema, server.GetSchema(new ForgeTypeId(ParameterA)).Status);
            Assert.Equal(account, server.GetAccountDetails(new ForgeTypeId(ParameterA)).Status);
        });
    }
}
