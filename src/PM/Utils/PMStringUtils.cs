/*
 * Whitespace helpers that treat only space, newline and tab as whitespace, plus a trim that takes
 * a separate character set for each end.
 */
using System;
using UnityEngine;

namespace PM.Utils
{
    public static class PMStringUtils
    {
        static char[] whiteSpaces = { ' ', '\n', '\t' };

        public static bool HasWhitespaces(string s)
        {
            return s.IndexOfAny(whiteSpaces) >= 0;
        }

        public static string RemoveWhitespaces(string text)
        {
            string result = string.Empty;
            // Empty tokens are dropped, so "a  b\tc" becomes "abc" and input made only of
            // whitespace becomes empty.
            string[] tokens = text.Split(whiteSpaces, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < tokens.Length; i++)
            {
                result += tokens[i];
            }

            return result;
        }

        public static string TrimString(string text, string trimCharsBeginning, string trimCharsEnd)
        {
            // Null or empty text is returned as is; otherwise both trim-character strings must be
            // non-null.
            if (!string.IsNullOrEmpty(text))
            {
                text = text.TrimStart(trimCharsBeginning.ToCharArray());
                text = text.TrimEnd(trimCharsEnd.ToCharArray());
            }

            return text;
        }
    }
}
