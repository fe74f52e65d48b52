/*
 * Holds the account ID that GetAccount puts after the accounts path segment.
 */
using Autodesk.Http;

namespace ParametersServiceDB.Administration.Entities
{
    public class GetAccountRequest : RestRequest
    {
        public string AccountId { get; set; }
    }
}
