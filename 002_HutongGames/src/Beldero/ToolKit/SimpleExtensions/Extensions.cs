/*
 * Provides string and collection shorthands as extension methods, built on the matching framework
 * calls.
 */
using System;
using System.Collections.Generic;

namespace Beldero.ToolKit.SimpleExtensions
{
    public static class Extensions
    {
        /// <summary>
        /// Check is string is is null or empty
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>if string is null or empty</returns>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Check is string is is null or empty or has white space
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>if string is null or empty or has white space</returns>
        public static bool IsNullOrWhiteSpace(this string value)
        {
            // A null string never reaches Trim because the first check short-circuits. Otherwise,
            // any string made only of whitespace counts.
            return value.IsNullOrEmpty() || value.Trim().Length == 0;
        }

                /// <summary>
        /// To hash set
        /// </summary>
        /// <param name="collection">The collection</param>
        /// <typeparam name="T">Type of items in collection</typeparam>
        /// <returns>Hash set instance</returns>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> collection)
        {
            // Duplicates collapse under the default equality comparer, and a null collection makes
            // the HashSet constructor throw.
            return new HashSet<T>(collection);
        }
    }
}
