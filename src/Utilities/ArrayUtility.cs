/*
 * Compares two arrays by value: both null counts as equal, and otherwise lengths and every pair of
 * elements must match.
 */
namespace WebMailer.Utilities {
    using System;

    internal static class ArrayUtility {
        internal static bool Equals(Array array1, Array array2) {
            if (array1 == null || array2 == null) {
                return (array1 == array2);
            }
            if (array1.Length == array2.Length) {
                for (int i = 0; i < array1.Length; i++) {
                    object obj1 = array1.GetValue(i);
                    object obj2 = array2.GetValue(i);
                    // Null elements match only null; otherwise the first element's Equals decides.
                    if (obj1 == null ? (obj2 != null) : !obj1.Equals(obj2)) {
                        return false;
                    }
                }
            }
            else {
                return false;
            }
            return true;
        }
    }
}
