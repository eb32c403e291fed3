/*
 * Gives derived data-access classes an NLog logger that CreateLogger builds on first use and then
 * reuses.
 */
using NLog;

namespace QuariRo.WebApi.DataAccess
{
    public class ScApiDaoBase
    {
        protected virtual Logger CreateLogger() => LogManager.GetLogger("http-api-dao");

        private Logger _log;
        protected Logger Log => _log ?? (_log = CreateLogger());
    }
}
