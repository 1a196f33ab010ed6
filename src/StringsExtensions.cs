using System;
using UnityEngine;

public static class StringsExtensions {
	/// <summary>
	/// Edit distance between two strings, e.g. "kitten" and "sitting" give 3. An empty input
	/// returns the other's length; a null input throws.
	/// </summary>
	public static int LevenshteinDistance (string source1, string source2) {
		var source1Length = source1.Length;
		var source2Length = source2.Length;
		var matrix = new int [source1Length + 1, source2Length + 1];
		
		// First calculation, if one entry is empty return full length
		if (source1Length == 0)
			return source2Length;
		if (source2Length == 0)
			return source1Length;
		
		// Initialization of matrix with row size source1Length and columns size source2Length
		for (var i = 0; i <= source1Length; matrix [i, 0] = i++){}
		for (var j = 0; j <= source2Length; matrix [0, j] = j++){}
		
		// Calculate rows and collumns distances
		for (var i = 1; i <= source1Length; i++)
		{
			for (var j = 1; j <= source2Length; j++)
			{
				var cost = (source2 [j - 1] == source1 [i - 1]) ? 0 : 1;
				
				// Each cell takes the cheapest of a deletion, an insertion or a substitution,
				// where substitution costs 0 if the characters match.
				matrix [i, j] = Math.Min(
					Math.Min(matrix[i - 1, j] + 1, matrix[i, j - 1] + 1),
					matrix[i - 1, j - 1] + cost);
			}
		}
		// return result
		return matrix [source1Length, source2Length];
	}
}
