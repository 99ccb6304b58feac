/*
 * Compares two values so that two nulls are equal and a single null is unequal, and calls Equals
 * only when both are non-null.
 */
using System;

namespace Wellano.SyntacticSugar
{
    internal static class InterfaceExtensions
    {
        public static bool NullableEquals<T>(this T self, T other)
            where T : IEquatable<T>
            => (self == null && other == null) || (self != null && other != null && self.Equals(other));
    }
}
