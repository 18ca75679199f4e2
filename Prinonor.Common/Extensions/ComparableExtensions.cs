/*
 * Clamps a comparable value into an inclusive range and returns the nearer bound when it lies
 * outside. For example, 15.InRange(0, 10) gives 10.
 */
using System;

namespace Prinonor.Common.Extensions
{
    public static class ComparableExtensions
    {
        public static T InRange<T>(this T instance, T lowerBoundsInclusive, T upperBoundsInclusive) where T : IComparable
        {
            // The lower bound is tested first. If the bounds are swapped, any value below the
            // lower bound still returns the lower bound.
            if (instance.CompareTo(lowerBoundsInclusive) < 0)
                return lowerBoundsInclusive;

            if (instance.CompareTo(upperBoundsInclusive) > 0)
                return upperBoundsInclusive;

            return instance;
        }
    }
}
