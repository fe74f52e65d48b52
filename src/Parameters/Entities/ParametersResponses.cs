/*
 * Response shapes that Newtonsoft.Json fills from Parameters service JSON: ParametersError is read
 * when a request fails, and the three page types are the results of ListCategories, ListGroups and
 * ListParameters. Each page pairs a Pagination block with a list of items, and items nest smaller
 * shapes, such as Taxon inside Spec and MajorCategoryComponent. Properties absent from the JSON
 * stay null or zero.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ParametersServiceDB.Parameters.Entities
{
    /// <summary>
    /// MarshalListParametersException takes the message from Detail, then DeveloperMessage, then
    /// Message, then the reason phrase; on 401 a non-blank Detail gives AccessDeniedException, and
    /// otherwise a DeveloperMessage gives UnauthenticatedException.
    /// </summary>
    public class ParametersError
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("detail")]
        public string Detail { get; set; }

        [JsonProperty("developerMessage")]
        public string DeveloperMessage { get; set; }
    }
    public class Metadata
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// JToken keeps the value in whatever JSON form it arrives, whether string, number, object
        /// or array.
        /// </summary>
        [JsonProperty("value")]
        public JToken Value { get; set; }
    }

    public class Taxon
    {
        [JsonProperty("typeId")]
        public string TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class SubCategoryComponent
    {
        [JsonProperty("parentCategory")]
        public string ParentCategory { get; set; }
    }

    public class MajorCategoryComponent
    {
        [JsonProperty("domain")]
        public Taxon Domain { get; set; }

        [JsonProperty("disciplines")]
        public List<Taxon> Disciplines { get; set; }
    }

    public class Parameter
    {
        [JsonProperty("typeId")]
        public string TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("spec")]
        public Spec Spec { get; set; }

        [JsonProperty("readOnly")]
        public bool ReadOnly { get; set; }

        [JsonProperty("metadata")]
        public List<Metadata> Metadata { get; set; }

        [JsonProperty("creator")]
        public string Creator { get; set; }

        /// <summary>
        /// Kept as the raw JSON string; no date parsing happens here.
        /// </summary>
        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }
    }

    public class Group
    {
        [JsonProperty("typeId")]
        public string TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("bindingId")]
        public string BindingId { get; set; }
    }

    public class Category
    {
        [JsonProperty("typeId")]
        public string TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Whichever of the two components is absent from the JSON stays null.
        /// </summary>
        [JsonProperty("majorCategoryComponent")]
        public MajorCategoryComponent MajorCategoryComponent { get; set; }

        [JsonProperty("subCategoryComponent")]
        public SubCategoryComponent SubCategoryComponent { get; set; }

        [JsonProperty("bindingId")]
        public string BindingId { get; set; }
    }

    /// <summary>
    /// With offset 0, 50 results and TotalResults 120, 70 items lie beyond this page; the client
    /// does not follow NextUrl, so a caller asks again with a new offset.
    /// </summary>
    public class Pagination
    {
        [JsonProperty("offset")]
        public int Offset { get; set; }

        /// <summary>
        /// The key is written as "Limit"; Newtonsoft.Json still matches "limit", because it falls
        /// back to case-insensitive matching when no exact key is found.
        /// </summary>
        [JsonProperty("Limit")]
        public int Limit { get; set; }

        [JsonProperty("totalResults")]
        public int TotalResults { get; set; }

        [JsonProperty("nextUrl")]
        public string NextUrl { get; set; }
    }

    public class CategoriesPage
    {
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        [JsonProperty("results")]
        public List<Category> Results { get; set; }
    }

    public class GroupsPage
    {
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        [JsonProperty("results")]
        public List<Group> Results { get; set; }
    }
    public class ParametersPage
    {
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        [JsonProperty("results")]
        public List<Parameter> Results { get; set; }
    }
    public class Spec
    {
        [JsonProperty("typeId")]
        public string TypeId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("discipline")]
        public Taxon Discipline { get; set; }
    }
}
