/*
 * Static string helpers for counting leading characters from a set, parsing percentages, repeating
 * and shuffling.
 */
using UnityEngine;

public static class StringExtensions {
	public static int IndexNotOf(string str, char[] find) {
		// For "--ab" with '-', this gives 4 - 2 = 2; a string made only of set characters gives
		// its full length.
		return str.Length - str.TrimStart(find).Length;
	}
	public static float ParsePercent(string str) {
		int i = str.IndexOf('%');
		if (i != -1) {
			return float.Parse(str.Substring(0, i)) * .01f;
		}
		float f = float.Parse(str);
		// "50%" and "50" both give 0.5, but "1" stays 1 because only values above 1 are scaled.
		if (f > 1) {
			return f * .01f;
		}
		return f;
	}
	public static string Repeat(string str, int times) {
		string output = string.Empty;
		for (int i = 0; i < times; i++) {
			output += str;
		}
		return output;
	}
	public static string Shuffle(string str) {
		char[] array = str.ToCharArray();
		System.Random random = new System.Random();
		// This is a Fisher–Yates swap from the end, with a new Random on each call.
		for (int index = array.Length - 1; index > 0; index--) {
			int replace = random.Next(index + 1);
			char letter = array[replace];
			array[replace] = array[index];
			array[index] = letter;
		}
		return new string(array);
	}

}
