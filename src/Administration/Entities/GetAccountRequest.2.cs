using System.Text.Json.Serialization;
using Autodesk.Http;
using Autodesk.Http.Requests;
using Autodesk.Http.Serialization;
using Autodesk.Revit.DB.Parameters.Administration.Serialization;

namespace ParametersServiceDB.Administration.Entities;

/// <summary>
/// AccountId maps to the path segment after "accounts" and is excluded from the JSON body.
/// </summary>
public class GetAccountRequest : RestRequest
{
	[PathSegment("accounts"), PathSegment(2)]
	[JsonIgnore]
	public string? AccountId { get; set; }
}
