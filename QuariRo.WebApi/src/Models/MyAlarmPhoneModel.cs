/*
 * Carries a single phone number string and nothing else.
 */
using System.Web;

namespace QuariRo.WebApi.Models
{
    public class MyAlarmPhoneModel
    {
        public string Phone { get; set; }
    }
}
