/*
 * Extension methods that return a new array with an element appended, inserted or removed, leaving
 * the source array as it was, except when removal finds nothing.
 */
using System;
using System.Collections.Generic;

public static class Extensions {
  public static T[] AddItemToArray<T> (this T[] original, T itemToAdd) {
    T[] result = new T[original.Length + 1];
    for (int index = 0; index < original.Length; index++) {
      result[index] = original[index];
    }
    result[result.Length - 1] = itemToAdd;
    return result;
  }

  /// <summary>
  /// index must lie in 0..Length, and Length appends; any other value makes the loop read past
  /// original's end and throw. Example: [a,b], index 1, x gives [a,x,b].
  /// </summary>
  public static T[] InsertItemToArray<T> (this T[] original, int index, T itemToAdd) {
    T[] result = new T[original.Length + 1];
    int originalIndex = 0;
    for (int index2 = 0; index2 <= original.Length; index2++) {
      if (index2 == index) {
        result[index2] = itemToAdd;
      }
      else {
        result[index2] = original[originalIndex];
        originalIndex++;
      }
    }
    return result;
  }

  /// <summary>
  /// Drops every element equal to the item. Example: [a,b,a] without a gives [b].
  /// </summary>
  public static T[] RemoveItemFromArray<T> (this T[] original, T itemToRemove) {
    T[] result = new T[Math.Max(original.Length - 1, 0)];
    int newCurrentIndex = 0;
    bool itemToRemoveFound = false;
    for (int index = 0; index < original.Length; index++) {
      if (!EqualityComparer<T>.Default.Equals(itemToRemove, original[index])) {
        // With no match found and the result full, the item is absent, so the original array
        // itself is returned.
        if (!itemToRemoveFound && newCurrentIndex == original.Length - 1) {
          return original;
        }
        result[newCurrentIndex] = original[index];
        newCurrentIndex++;
      }
      else {
        itemToRemoveFound = true;
      }
    }
    Array.Resize(ref result, newCurrentIndex);
    return result;
  }
}
