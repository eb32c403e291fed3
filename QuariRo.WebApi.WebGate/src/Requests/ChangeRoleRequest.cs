/*
 * Sends a user id and new role to /myalarm.change_user_role alongside the shared parameters.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    [Request("/myalarm.change_user_role")]
    public class ChangeRoleRequest : BaseRequest, IRequest
    {
        [GetParam("myalarm_user_id"   )]
        public string MyAlarmUserID { get; set; }

        [GetParam("user_role"   )]
        public string UserRole { get; set; }
        /// <summary>
        /// Only the shared fields are set here, so MyAlarmUserID and UserRole stay null, and are
        /// omitted, until assigned.
        /// </summary>
        public ChangeRoleRequest(int objectNumber, string securityCenterID, int expires, string signature) : base(objectNumber, securityCenterID, expires, signature)
        {
        }
    }
}
