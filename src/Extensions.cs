using System;
using System.Linq;

/// <summary>
/// Keeps extension methods.
/// </summary>
static class Extensions
{
    /// <summary>
    /// Determines whether a list contains any of the given parameters.
    /// </summary>
    /// <returns><c>true</c> if the values are in the array; otherwise, <c>false</c>.</returns>
    /// <param name="item">Value to compare.</param>
    /// <param name="checkValues">Array of values.</param>
    /// <typeparam name="T">Type of values inside the array.</typeparam>
    public static bool In<T>(this T item, params T[] checkValues) {
        // Uses default equality; a null checkValues array throws.
        return checkValues.Contains(item);
    }
}
