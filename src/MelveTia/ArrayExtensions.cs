/*
 * Formats int and string arrays for logs as bracketed, comma-joined text with no spaces.
 */
using UnityEngine;

namespace MelveTia {
	public static class ArrayExtensions
	{

		public static string ToDetailedString(this int[] array)
		{
			// A null array and an empty one are told apart: null gives "null", an empty array
			// gives "[]", and {1,2,3} gives "[1,2,3]".
			if (array == null) return "null";
			if (array.Length <= 0) return "[]";
			string result = "[";

			for (int i = 0; i != array.Length; i++)
			{
				if (i == 0) result += array[i];
				else result += "," + array[i];
			}

			return result + "]";
		}

        public static string ToDetailedString(this string[] array)
        {
            if (array == null) return "null";
            if (array.Length <= 0) return "[]";
            string result = "[";

            for (int i = 0; i != array.Length; i++)
            {
                // A null element concatenates as nothing, so {"a", null} gives "[a,]".
                if (i == 0) result += array[i];
                else result += "," + array[i];
            }

            return result + "]";
        }
	}
}
