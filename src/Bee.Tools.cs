/*
 * Small helpers: warnings go to standard error with a "warning: " prefix, and SeparateWith joins
 * strings, giving an empty string for an empty sequence.
 */
using System;
using System.Collections.Generic;

namespace Bee.Tools
{
    public static class Errors
    {
        public static void PrintWarning(string message) => Console.Error.WriteLine("warning: " + message);
    }

    public static class EnumerableExtensions
    {
        public static string SeparateWith(this IEnumerable<string> values, string separator) => string.Join(separator, values);
    }
}
