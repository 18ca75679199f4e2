/*
 * Percentage helpers on decimal: a given percent of a value, and an amount expressed as a percent
 * of a base.
 */
using System;

namespace Prinonor.Common.Extensions
{
	public static class DecimalExtensions
	{
		public static decimal PercentOf(this decimal percent, decimal value)
		{
			return value * (percent / 100);
		}

		public static decimal IsHowMuchPercentOf(this decimal amount, decimal hundretPercentAmount)
		{
		    return amount / hundretPercentAmount * 100;
		}

        public static bool IsNearlyInteger(this decimal number)
        {
            // True when rounding to two decimals equals rounding to a whole number. 3.004 gives
            // 3.00 and 3, so true; 3.01 gives false.
            return Math.Round(number, 2) == Math.Round(number);
        }
	}
}
