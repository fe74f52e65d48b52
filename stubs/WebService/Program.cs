// Replacement of the Parameters and Administration web APIs (stubs/): serves the data file named by
// --data to requests that carry "Authorization: Bearer TOKEN", TOKEN given by --token.
using Microsoft.AspNetCore.Mvc;
using System.Text.Json.Nodes;

// Reads the JSON data file once at startup and answers every route from that in-memory copy, so
// edits to the file need a restart. Middleware runs before every route and returns 401 when the
// Authorization header does not exactly match the expected bearer value. List routes share one
// paging helper, which returns copies of the stored items.
var app = WebApplication.CreateBuilder(args).Build();
string token = app.Configuration["token"] ?? throw new InvalidOperationException("--token TOKEN is required");
string dataFile = app.Configuration["data"] ?? throw new InvalidOperationException("--data FILE is required");
JsonObject data = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
List<JsonObject> accounts = data["accounts"]!.AsArray().Select(account => account!.AsObject()).ToList();

JsonObject? FindAccount(string id) =>
    accounts.FirstOrDefault(account => string.Equals((string?)account["id"], id, StringComparison.OrdinalIgnoreCase));

IResult Error(int status, string field, string text) => Results.Json(new JsonObject { [field] = text }, statusCode: status);

// One page of items, from offset (default 0), limit items long (default all).
IResult Page(HttpRequest request, IEnumerable<JsonNode?> items, int? offset, int? limit)
{
    List<JsonNode?> all = items.ToList();
    int start = offset ?? 0, size = limit ?? all.Count;
    string? next = start + size < all.Count ? $"{request.Path}?offset={start + size}&limit={size}" : null;
    return Results.Json(new JsonObject
    {
        ["pagination"] = new JsonObject { ["offset"] = start, ["Limit"] = size, ["totalResults"] = all.Count, ["nextUrl"] = next },
        ["results"] = new JsonArray(all.Skip(start).Take(size).Select(item => item!.DeepClone()).ToArray())
    });
}

app.Use(async (context, next) =>
{
    if (context.Request.Headers.Authorization != "Bearer " + token)
    {
        await Error(StatusCodes.Status401Unauthorized, "developerMessage", "The access token is missing or not valid.").ExecuteAsync(context);
        return;
    }
    await next();
});

app.MapGet("/parameters/v1/schemas/{typeId}", (string typeId) =>
{
    JsonNode? parameter = accounts
        .SelectMany(account => account["collections"]!.AsObject().SelectMany(collection => collection.Value!.AsArray()))
        .FirstOrDefault(candidate => (string?)candidate!["typeId"] == typeId);
    return parameter is null ? Error(StatusCodes.Status404NotFound, "detail", $"No parameter has the type id {typeId}.") : Results.Json(parameter);
});

app.MapGet("/parameters/v1/accounts/{account}/collections/{collection}/parameters",
    (HttpRequest request, string account, string collection, int? offset, int? limit, string? ids) =>
{
    if (!Guid.TryParseExact(account, "D", out _))
    {
        return Error(StatusCodes.Status400BadRequest, "detail", $"The account id {account} is not a UUID with dashes.");
    }
    JsonArray? parameters = FindAccount(account)?["collections"]!.AsObject()
        .FirstOrDefault(entry => string.Equals(entry.Key, collection, StringComparison.OrdinalIgnoreCase)).Value?.AsArray();
    if (parameters is null)
    {
        return Error(StatusCodes.Status404NotFound, "detail", $"No collection {collection} in account {account}.");
    }
    string[]? wanted = ids?.Split(',');
    return Page(request, parameters.Where(parameter => wanted is null || wanted.Contains((string?)parameter!["typeId"])), offset, limit);
});

foreach (string kind in new[] { "categories", "groups" })
{
    app.MapGet($"/parameters/v1/classifications/{kind}",
        (HttpRequest request, int? offset, int? limit, [FromQuery(Name = "filter[bindable]")] bool? bindable) =>
            Page(request, data[kind]!.AsArray().Where(item => bindable != true || (bool?)item!["bindable"] == true), offset, limit));
}

app.MapGet("/bim360/admin/v1/accounts/{account}", (string account) =>
    FindAccount(account) is JsonObject found
        ? Results.Json(new JsonObject { ["name"] = (string?)found["name"] })
        : Error(StatusCodes.Status404NotFound, "detail", $"No account {account}."));

app.Run();
