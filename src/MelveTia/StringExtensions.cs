/*
 * Shorthand overloads of string.Split that take a single separator.
 */
using UnityEngine;
using System;

namespace MelveTia {
	public static class StringExtensions {
	
		public static string[] SplitWithoutEmpty(this string text, char separator) 
		{
			// Empty pieces are dropped, so "a,,b," split on ',' gives ["a","b"].
			return text.Split(new char[]{separator}, StringSplitOptions.RemoveEmptyEntries);
		}
	
		public static string[] Split(this string text, string separator) 
		{
			// Empty pieces are kept, so "a--b----c" split on "--" gives ["a","b","","c"].
			return text.Split(new string[]{separator}, StringSplitOptions.None);
		}
		
		public static string[] Split(this string text, char separator, int count) 
		{
			// Gives at most count pieces, with the rest in the last one: "a:b:c" with count 2
			// gives ["a","b:c"].
			return text.Split(new char[]{separator}, count);
		}
	
	}
}
