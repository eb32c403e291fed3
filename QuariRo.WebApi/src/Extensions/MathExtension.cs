/*
 * Rounds decimals to two places by default, taking halves away from zero: 2.345m gives 2.35, not
 * the banker's 2.34.
 */
using System;

namespace QuariRo.WebApi.Extensions
{
    public static class MathExtension
    {
        public static decimal MathRound(this decimal self, int digit = 2, MidpointRounding mode = MidpointRounding.AwayFromZero)
        {
            return Math.Round(self, digit, mode);
        }
    }
}
