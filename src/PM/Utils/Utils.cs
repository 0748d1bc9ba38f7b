/*
 * Adds a List extension that joins elements with a delimiter, e.g. [1, 2, 3] gives "1,2,3" and an
 * empty list gives an empty string.
 */
using System.Collections.Generic;
using System.Text;

namespace PM.Utils
{
    public static class Utils
    {
        public static string ListToDelimitedString<T>(this List<T> list, char delimiter = ',')
        {
            var sb = new StringBuilder();
            for (int i = 0; i < list.Count; ++i)
            {
                sb.Append(list[i]);
                if (i != list.Count - 1)
                {
                    sb.Append(delimiter);
                }
            }

            return sb.ToString();
        }
    }
}
