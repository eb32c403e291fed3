/*
 * Lower-bound clamps for int and decimal values.
 */
namespace QuariRo.WebApi.Extensions
{
    public static class HelperExtension
    {
        /// <summary>
        /// Returns minValue when the value is below it, and the value unchanged otherwise:
        /// 3.MinLimit(5) gives 5, while 7.MinLimit(5) gives 7.
        /// </summary>
        public static int MinLimit(this int currentValue, int minValue)
        {
            return (currentValue < minValue) ? minValue : currentValue;
        }

        public static decimal MinLimit(this decimal currentValue, decimal minValue)
        {
            return (currentValue < minValue) ? minValue : currentValue;
        }
    }
}
