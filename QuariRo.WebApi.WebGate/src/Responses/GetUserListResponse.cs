/*
 * Holds a user-list reply as a list under response, each item giving a user's id, customer id,
 * role and phone number.
 */
using System.Collections.Generic;

namespace QuariRo.WebApi.WebGate.Responses
{
    public class GetUserListResponse: IResponse
    {
        public List<GetUserListItem> response { get; set; }
    }



    public class GetUserListItem
    {
        public string myalarm_user_id { get; set; }
        public int customer_id { get; set; }
        public string role { get; set; }
        public string phone_number { get; set; }
    }

}
