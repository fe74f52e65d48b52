namespace ParametersServiceDB;

/// <summary>
/// Result of an export/download operation.
/// </summary>
public enum DownloadStatus
{
	/// <summary>
	/// Values are explicit, so reordering or inserting members must keep existing numbers stable.
	/// </summary>
	Success = 0,
	AccessDenied = 1,
	NotFound = 2,
	NetworkError = 3,
	ServerError = 4,
	Unauthenticated = 5,
	BadRequest = 6
}
