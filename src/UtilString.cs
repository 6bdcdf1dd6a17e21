/*
 * Small string helpers for fixed-length chunking, capitalizing and joining path pieces.
 */
using System;
using System.Linq;
using System.IO;
using UnityEngine;

public class UtilString
{
    public static string[] Chop(string value, int length)
    {
        int remaining = value.Length;
        // Ceiling division: "abcdefg" with length 3 gives 3 chunks, "abc", "def" and "g". A length
        // of 0 throws DivideByZeroException.
        int chunkCount = (remaining + length - 1) / length;

        string[] chunks = new string[chunkCount];
        for (int i = 0; i < chunkCount; i++)
        {
            chunks[i] = value.Substring(i * length, Mathf.Min(length, remaining));
            remaining -= length;
        }

        return chunks;
    }

    // Return text with first letter upper, rest text lower
    public static string UpperFirst(string text)
    {
        // Turns "hELLO" into "Hello"; an empty string throws.
        return char.ToUpper(text[0]) + (text.Length > 1 ? text.Substring(1).ToLower() : string.Empty);
    }

    public static string CombinePaths(params string[] paths)
    {
        if (paths == null)
        {
            throw new ArgumentNullException("paths");
        }
        // Folds the pieces pairwise with Path.Combine; an empty array makes Aggregate throw.
        return paths.Aggregate(Path.Combine);
    }
}
