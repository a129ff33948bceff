/*
 * Helpers for removing characters from a string and splitting a command-style line into arguments.
 */
using System;

namespace Telnedex.Extensions {
  public static class StringExtensions {
    public static string TrimInternal(this string value, char[] trimChars) {
      string result = value;
      foreach (char c in trimChars) {
        // Removes the character everywhere in the string, not just at the ends, so "a-b-" with '-'
        // gives "ab".
        result = result.Replace(c.ToString(), "");
      }
      return result;
    }
    public static string[] ToArgumentList(this string value) {
      System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("([a-zA-Z0-9-]+|\"[^\"]+\"|{[^}]+})");
      System.Text.RegularExpressions.MatchCollection mc = regex.Matches(value);
      string[] argList = new string[mc.Count];
      for (int i = 0; i < mc.Count; i++) {
        // For set "a b" {x}, the quotes and braces are stripped, giving set, a b and x.
        argList[i] = mc[i].ToString().Trim(new char[] { '\"', '{', '}' }).Trim();
      }
      return argList;
    }
  }
}
