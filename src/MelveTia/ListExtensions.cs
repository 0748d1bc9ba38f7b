/*
 * Lets a List<T> act as a first-in, first-out queue. Enqueue appends at the end, while Peek and
 * Dequeue use index 0 and throw InvalidOperationException on an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelveTia {

	public static class ListExtensions {
		public static void Enqueue<T>(this List<T> list, T t){
			list.Add(t);
		}
		
		public static T Peek<T>(this List<T> list){
			if (list.Count <= 0)
				throw new InvalidOperationException("The Queue<"+typeof(T)+"> is empty.");
			
			return list[0];
		}
		
		public static T Dequeue<T>(this List<T> list){
			if (list.Count <= 0)
				throw new InvalidOperationException("The Queue<"+typeof(T)+"> is empty.");
			
			T ret = list[0];
			// RemoveAt(0) shifts every remaining element down one slot, so each Dequeue costs time
			// in proportion to the list length.
			list.RemoveAt(0);
			return ret;
		}
	}
}
