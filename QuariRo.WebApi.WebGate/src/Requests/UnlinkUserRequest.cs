/*
 * Targets /myalarm.unlink_user, adding only the user id to the shared parameters.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    [Request("/myalarm.unlink_user")]
    public class UnlinkUserRequest: BaseRequest, IRequest
    {
        [GetParam("myalarm_user_id"   )]
        public string MyAlarmUserID { get; set; }
        public UnlinkUserRequest(int objectNumber, string securityCenterID, int expires, string signature) : base(objectNumber, securityCenterID, expires, signature)
        {
        }
    }
}
