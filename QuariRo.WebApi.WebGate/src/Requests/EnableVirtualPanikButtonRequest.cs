/*
 * Targets /myalarm.enable_virtual_panic_button for one user, adding the user id and an enabled
 * flag to the shared parameters.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    [Request("/myalarm.enable_virtual_panic_button")]
    public class EnableVirtualPanikButtonRequest : BaseRequest, IRequest
    {
        [GetParam("myalarm_user_id"   )]
        public string MyAlarmUserID { get; set; }
        
        /// <summary>
        /// As an int this is always emitted, as enabled=0 unless set.
        /// </summary>
        [GetParam("enabled")]
        public int Enabled { get; set; }
        public EnableVirtualPanikButtonRequest(int objectNumber, string securityCenterID, int expires, string signature) : base(objectNumber, securityCenterID, expires, signature)
        {
        }
    }
}
