using System.Configuration;

namespace QuariRo.WebApi.Utils
{
    /// <summary>
    /// Gateway settings of the MyAlarm jobs, read from the appSettings of Web.config. The
    /// security center id, expiry and signature are the values the cloud issued for this security
    /// center; they are sent with every WebGate request as they are.
    /// </summary>
    public class ComplexConfigData
    {
        /// <summary>
        /// host[:port][/path] of the gateway, without the scheme (https is added by the caller).
        /// </summary>
        public string WebGateURL { get; }

        public string LanguageShortName { get; }

        public string SecurityCenterID { get; }

        /// <summary>
        /// Unix time in seconds until which the signature is valid.
        /// </summary>
        public int Expires { get; }

        public string Signature { get; }

        public ComplexConfigData()
        {
            var s = ConfigurationManager.AppSettings;
            WebGateURL = s["WebGateURL"];
            LanguageShortName = s["LanguageShortName"];
            SecurityCenterID = s["WebGateSecurityCenterID"];
            Expires = int.Parse(s["WebGateExpires"] ?? "0");
            Signature = s["WebGateSignature"];
        }
    }

    public static class ComplexConfigSingleton
    {
        private static ComplexConfigData _instance;

        /// <summary>
        /// Read once on first use; a change of Web.config restarts the application anyway.
        /// </summary>
        public static ComplexConfigData Instance => _instance ?? (_instance = new ComplexConfigData());
    }
}
