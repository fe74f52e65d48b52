using Autodesk.Http.Fluent;
using Newtonsoft.Json.Linq;
using ParametersServiceDB.Parameters.Entities;

namespace ParametersServiceDB.Parameters;

/// <summary>
/// Revit Parameters SDK
/// </summary>
public interface IParametersClient : IDisposable
{
	/// <summary>
	/// Fetch the common definition for a given parameter type, encoded as a DefinitionGroups object.
	/// </summary>
	Task<JsonResponse<JObject>> GetSchema(string typeId, CancellationToken ctx = default);


	/// <summary>
	/// Fetch all parameters visible to the current user within the given account and collection.
	/// </summary>
	Task<JsonResponse<ParametersPage>> ListParameters(string accountId, string collectionId, int? offset, int? limit, List<string> parameterTypeIds,
		CancellationToken cancel = default);

	/// <summary>
	/// Fetch all parameters visible to the current user within the given account and collection.
	/// </summary>
	Task<JsonResponse<ParametersPage>> ListParameters(ListParametersRequest request, CancellationToken cancel = default);

	/// <summary>
	/// Fetch all categories for the user to bind parameters to within the given account and collection.
	/// </summary>
	Task<JsonResponse<CategoriesPage>> ListCategories(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default);

	/// <summary>
	/// Fetch all categories for the user to bind parameters to within the given account and collection.
	/// </summary>
	Task<JsonResponse<CategoriesPage>> ListCategories(ListBindingsRequest request, CancellationToken cancel = default);

	/// <summary>
	/// Fetch all parameter groups used by the user within the given account and collection.
	/// </summary>
	Task<JsonResponse<GroupsPage>> ListGroups(int? offset, int? limit, bool? filterBindable, CancellationToken cancel = default);

	/// <summary>
	/// Fetch all parameter groups used by the user within the given account and collection.
	/// </summary>
	Task<JsonResponse<GroupsPage>> ListGroups(ListBindingsRequest request, CancellationToken cancel = default);
}
