using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Norritor.Cake.CakeApp.Utilities;

/// <summary>
///   Various extension methods for <see cref="IEnumerable{T}" />.
/// </summary>
public static class EnumerableExtensions
{
  /// <summary>
  ///   Returns the mean of a collection of <see cref="double" />s.
  /// </summary>
  /// <param name="numbers">The collection of numbers to compute the mean of.</param>
  public static double Mean(this IEnumerable<double> numbers)
  {
    // The input is materialised so that it is enumerated only once.
    List<double> values = numbers.ToList();
    if (!values.Any())
    {
      // An empty input gives NaN rather than throwing.
      return double.NaN;
    }

    return values.Sum() / values.Count;
  }

  /// <summary>
  ///   Splits a list into two separate enumerables at a given index.
  /// </summary>
  /// <typeparam name="T">The type of the item to be split.</typeparam>
  /// <param name="listToSplit">The list to be split.</param>
  /// <param name="indexToBeginSecondListAt">The index at which to split the list.</param>
  /// <returns>A <see cref="Tuple{T1, T2}" /> of enumerables containing the split list.</returns>
  public static Tuple<IEnumerable<T>, IEnumerable<T>> SplitList<T>(this IList<T> listToSplit, int indexToBeginSecondListAt)
  {
    // An index equal to Count is allowed and gives an empty second half.
    if (indexToBeginSecondListAt < 0 || indexToBeginSecondListAt > listToSplit.Count)
    {
      throw new ArgumentOutOfRangeException(nameof(indexToBeginSecondListAt), indexToBeginSecondListAt, "Index to split at must be within size of list.");
    }

    // Both halves are deferred views, so later changes to the list show up when they are
    // enumerated.
    IEnumerable<T> firstHalf = listToSplit.Take(indexToBeginSecondListAt);
    IEnumerable<T> secondHalf = listToSplit.Skip(indexToBeginSecondListAt);
    return new Tuple<IEnumerable<T>, IEnumerable<T>>(firstHalf, secondHalf);
  }

  /// <summary>
  ///   Swaps the positions of two items in a list.
  /// </summary>
  /// <typeparam name="T">The type of the item in the list.</typeparam>
  /// <param name="list">The list to perform the swap in.</param>
  /// <param name="firstIndex">The index of the first item to swap.</param>
  /// <param name="secondIndex">The index of the second item to swap.</param>
  public static void Swap<T>(this IList<T> list, int firstIndex, int secondIndex)
  {
    _ = list ?? throw new System.ArgumentNullException(nameof(list));
    (list[secondIndex], list[firstIndex]) = (list[firstIndex], list[secondIndex]);
  }

  /// <summary>
  ///   Swaps the key-value pairs associated with two keys in a dictionary.
  /// </summary>
  /// <typeparam name="TKey">The type of the key in the dictionary.</typeparam>
  /// <typeparam name="TValue">The type of the value in the dictionary.</typeparam>
  /// <param name="dictionary">The dictionary to perform the swap in.</param>
  /// <param name="firstKey">The key of the first key-value pair.</param>
  /// <param name="secondKey">The key of the second key-value pair.</param>
  public static void Swap<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey firstKey, TKey secondKey)
  {
    _ = dictionary ?? throw new System.ArgumentNullException(nameof(dictionary));
    (dictionary[secondKey], dictionary[firstKey]) = (dictionary[firstKey], dictionary[secondKey]);
  }

  /// <summary>
  ///   Swaps the key-value pairs associated with two keys in a dictionary if both keys exist within the dictionary.
  /// </summary>
  /// <typeparam name="TKey">The type of the key in the dictionary.</typeparam>
  /// <typeparam name="TValue">The type of the value in the dictionary.</typeparam>
  /// <param name="dictionary">The dictionary to perform the swap in.</param>
  /// <param name="firstKey">The key of the first key-value pair.</param>
  /// <param name="secondKey">The key of the second key-value pair.</param>
  public static void TrySwap<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey firstKey, TKey secondKey)
  {
    _ = dictionary ?? throw new System.ArgumentNullException(nameof(dictionary));
    // Does nothing unless both keys exist, while Swap would throw on a missing key.
    if (!dictionary.ContainsKey(firstKey) || !dictionary.ContainsKey(secondKey))
    {
      return;
    }

    Swap(dictionary, firstKey, secondKey);
  }

  /// <summary>
  ///   Transforms the value associated with a key in a dictionary.
  /// </summary>
  /// <typeparam name="TKey">The type of the key in the dictionary.</typeparam>
  /// <typeparam name="TValue">The type of the value in the dictionary.</typeparam>
  /// <param name="dictionary">The dictionary containing the value to transform.</param>
  /// <param name="key">The key of the key-value pair.</param>
  /// <param name="transformation">
  ///   Method to transform the retrieved value. Should return a value of the same type as the retrieved value,
  ///   e.g., a floating point multiplication if the value is a numerical data type.
  /// </param>
  public static void TryTransform<TKey, TValue>(
    this IDictionary<TKey, TValue> dictionary,
    TKey key,
    Func<TValue, TValue> transformation)
  {
    _ = dictionary ?? throw new System.ArgumentNullException(nameof(dictionary));
    _ = transformation ?? throw new System.ArgumentNullException(nameof(transformation));
    // A missing key is left absent, and the transformation is not called.
    if (!dictionary.TryGetValue(key, out TValue? value))
    {
      return;
    }

    dictionary[key] = transformation(value);
  }

  /// <summary>
  /// Turn a list into a human-friendly, comma-separated data dump.
  /// </summary>
  /// <param name="list">List of data, e.g. of strings.</param>
  /// <returns>A human-friendly string of the same data.</returns>
  /// <example>["foo"] -> "foo"; ["foo", "bar"] -> "foo and bar"; ["foo", "bar", "baz"] -> "foo, bar and baz"</example>
  public static string NaturalLanguageJoin(this ICollection<string> list)
  {
    // Zero items give an empty string and one item gives that item. With more items the last one
    // is joined with " and " and no serial comma.
    return list.Count <= 1
      ? list.SingleOrDefault() ?? string.Empty
      : string.Join(", ", list.Take(list.Count - 1)) + " and " + list.Last();
  }
}
