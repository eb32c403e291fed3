/*
 * Asks /myalarm.get_users_list_for_security_center for a user list, sending only the shared
 * parameters.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    [Request("/myalarm.get_users_list_for_security_center")]
    public class GetUserListRequest: BaseRequest, IRequest
    {
        public GetUserListRequest(int objectNumber, string securityCenterID, int expires, string signature) : base(objectNumber, securityCenterID, expires, signature)
        {
        }
    }
}
