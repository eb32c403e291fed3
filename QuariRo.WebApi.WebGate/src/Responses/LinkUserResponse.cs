/*
 * Holds a link-user reply: the user's id and whether it was newly created.
 */
namespace QuariRo.WebApi.WebGate.Responses
{
    public class LinkUserResponse : IResponse
    {
        public LinkUserItem response { get; set; }
    }

    public class LinkUserItem
    {
        public string myalarm_user_id { get; set; }

        public bool is_new_user { get; set; }
    }
}
