/*
 * Array helpers that build and return new arrays instead of changing their input, plus an integer
 * sequence that counts down.
 */
using System.Collections.Generic;

public static class Extensions {
	/// <summary>
	/// Copies every element except the one at idx, e.g. [a,b,c] with idx 1 gives [a,c].
	/// </summary>
	public static T[] ExceptElement<T>(this T[] arr, int idx) {
		var newArr = new T[arr.Length-1];
		if(idx > 0) {
			System.Array.Copy(arr, newArr, idx);
		}
		if(idx < arr.Length-1) {
			System.Array.Copy(arr, idx + 1, newArr, idx, arr.Length-idx-1);
		}
		return newArr;
	}
	public static T[] ReplaceElement<T>(this T[] arr, int idx, T elem) {
		var newArr = new T[arr.Length];
		System.Array.Copy(arr, newArr, arr.Length);
		newArr[idx] = elem;
		return newArr;
	}

	/// <summary>
	/// Yields count values from start downward, e.g. (5,3) gives 5,4,3; a count of zero or less
	/// yields nothing.
	/// </summary>
	public static IEnumerable<int> ReverseRange(int start, int count) {
		int x = start;
		for (int i=0; i < count; ++i) {
			yield return x;
			x--;
		}
	}
}
