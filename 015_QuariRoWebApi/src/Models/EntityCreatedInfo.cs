namespace QuariRo.WebApi.Models
{
    /// <summary>
    /// Response body that returns the identifier of a newly created entity.
    /// </summary>
    public class EntityCreatedInfo
    {
        public EntityCreatedInfo(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }

    /// <summary>
    /// A created site returns its account number as well as its identifier.
    /// </summary>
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
