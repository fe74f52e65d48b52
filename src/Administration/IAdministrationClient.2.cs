using Autodesk.Http.Fluent;
using Autodesk.Http.Requests;
using ParametersServiceDB.Administration.Entities;

namespace ParametersServiceDB.Administration;

/// <summary>
/// A subset of the endpoints defined by PARAMS API administration service.
///
/// Only fetches the metadata for accounts.
/// </summary>
public interface IAdministrationClient : IDisposable
{
	/// <summary>
	/// Convenience overload taking only the account id; the request overload below carries the same
	/// id in a GetAccountRequest.
	/// </summary>
	Task<JsonResponse<Account>> GetAccount(string accountId, CancellationToken cancel = default);
	Task<JsonResponse<Account>> GetAccount(GetAccountRequest request, CancellationToken cancel = default);
}
