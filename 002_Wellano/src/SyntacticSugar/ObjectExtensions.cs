/*
 * Null guards that throw ArgumentNullException with the given parameter name, plus a helper that
 * wraps one value as a sequence. GetOrThrowIfNull returns its input, so it can be used inline in
 * an assignment.
 */
using System;
using System.Collections.Generic;

namespace Wellano.SyntacticSugar
{
    public static class ObjectExtensions
    {
        public static void ThrowIfNull(this object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static T GetOrThrowIfNull<T>(this T value, string parameterName) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }

            return value;
        }

        /// <summary>
        /// Being an iterator, this runs only when enumerated. A null item gives a one-element
        /// sequence that holds null.
        /// </summary>
        public static IEnumerable<T> IntoEnumerable<T>(this T item)
        {
            yield return item;
        }
    }
}
