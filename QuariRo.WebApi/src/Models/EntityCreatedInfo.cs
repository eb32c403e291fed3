/*
 * Result objects for a newly created entity: EntityCreatedInfo carries an id plus an optional
 * address and number, and SiteCreatedInfo carries an id and an account number.
 */
using Newtonsoft.Json;

namespace QuariRo.WebApi.Models
{
    public class EntityCreatedInfo
    {
        public EntityCreatedInfo(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Also gives the new entity's address and its number (ObjectNumber for an object).
        /// </summary>
        public EntityCreatedInfo(string id, string url, string number) : this(id)
        {
            Url = url;
            ObjectNumber = number;
        }

        public string Id { get; set; }

        /// <summary>
        /// Null values are left out of the JSON, so an object built with only an id serializes with
        /// just Id.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string Url { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ObjectNumber { get; set; }
    }

    public class SiteCreatedInfo
    {
        public SiteCreatedInfo(string id, int accountNumber)
        {
            Id = id;
            AccountNumber = accountNumber;
        }

        public string Id { get; set; }

        public int AccountNumber { get; set; }
    }
}
