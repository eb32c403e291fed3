/*
 * Holds one method's reflection data together: its EvackAttribute, MethodInfo and parameter array.
 */
using System.Reflection;

using QuariRo.CML.WindowsService.Attributes;

namespace QuariRo.CML.WindowsService.Models
{
    public class SendMethodInfo
    {
        public EvackAttribute Attribute { get; set; }
        public MethodInfo Method { get; set; }
        public ParameterInfo[] Parameters { get; set; }
    }
}
