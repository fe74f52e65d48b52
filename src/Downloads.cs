/*
 * Plain data carriers that Download fills and ForgeSchemaServer reads; Message defaults to empty
 * so success results never carry null.
 */
using System.Collections.Generic;


namespace ParametersServiceDB
{
	public class DownloadOptions
	{
		public List<string> CategoryTypeIds { get; set; }
		public bool IsInstance { get; set; }
		public bool Visible { get; set; }
		public string GroupTypeId { get; set; }
	}

	public class DownloadResult<ResultType> where ResultType : class
	{
		public DownloadStatus Status { get; set; }
		public ResultType Result { get; set; }
		public string Message { get; set; } = string.Empty;
	}
}
