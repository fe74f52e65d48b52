/*
 * Request objects for the ParametersClient listing calls; a null Offset, Limit or FilterBindable
 * leaves that query item out.
 */
using Autodesk.Http;
using System.Collections.Generic;

namespace ParametersServiceDB.Parameters.Entities
{
    public class ListBindingsRequest : RestRequest
    {
        public int? Offset { get; set; }
        public int? Limit { get; set; }
        public bool? FilterBindable { get; set; }
    }

    public class ListParametersRequest : RestRequest
    {
        public string AccountId { get; set; }
        public string CollectionId { get; set; }
        public int? Offset { get; set; }
        public int? Limit { get; set; }
        /// <summary>
        /// Must be non-null with no blank entries; they are joined with commas into ids, and an
        /// empty list sends no ids.
        /// </summary>
        public List<string> ParameterTypeIds { get; set; }
    }
}
