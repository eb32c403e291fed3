/*
 * Holds the four parameters shared by every request type, each tagged with the query name
 * WebGateHttpContent emits it under.
 */
using QuariRo.WebApi.WebGate.Attributes;

namespace QuariRo.WebApi.WebGate.Requests
{
    public abstract class BaseRequest
    {
        [GetParam("security_center_id"   )]
        public string SecurityCenterID { get; set; }
        [GetParam("object_number"   )]
        public int ObjectNumber { get; set; }

        /// <summary>
        /// As an int this is never null, so it is always emitted, as 0 if never set; the same holds
        /// for ObjectNumber.
        /// </summary>
        [GetParam("expires"   )]
        public int Expires { get; set; }

        /// <summary>
        /// A null signature is left out of the query string.
        /// </summary>
        [GetParam("signature"   )]
        public string Signature { get; set; }
        
        protected BaseRequest(int objectNumber, string securityCenterID, int expires, string signature)
        {
            ObjectNumber = objectNumber;
            SecurityCenterID = securityCenterID;
            Expires = expires;
            Signature = signature;
        }
    }
}
