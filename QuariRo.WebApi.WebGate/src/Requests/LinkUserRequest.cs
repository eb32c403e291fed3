/*
 * Targets /myalarm.link_user, adding customer, phone, role, user id and language to the shared
 * parameters; null strings are omitted.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    [Request("/myalarm.link_user")]
    public class LinkUserRequest : BaseRequest, IRequest
    {
        [GetParam("customer_id")]
        public int CustomerID { get; set; }

        /// <summary>
        /// The only URL-encoded value here, so +1 555 is sent as %2b1+555.
        /// </summary>
        [GetParam("phone_number", true)]
        public string PhoneNumber { get; set; }

        [GetParam("user_role")]
        public string UserRole { get; set; }

        [GetParam("myalarm_user_id")]
        public string MyAlarmUserID { get; set; }

        [GetParam("lang")]
        public string Lang { get; set; }

        public LinkUserRequest(int objectNumber, string securityCenterID, int expires, string signature) : base(objectNumber, securityCenterID, expires, signature)
        {
        }
    }
}
