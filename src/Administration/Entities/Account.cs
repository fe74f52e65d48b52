/*
 * Maps only the name field of the account JSON that GetAccount returns.
 */
using Newtonsoft.Json;

namespace ParametersServiceDB.Administration.Entities
{
    public class Account
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
