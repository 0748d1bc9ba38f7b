/*
 * Defines two plain data holders made only of public int fields, a static JSON.Parse that forwards
 * to JSONNode.Parse, and JSONArray, a node that keeps its children in an ordered list. JSONArray
 * answers integer indexing by position and ignores string keys. It renders its children as text
 * through ToString and ToJSON, or as a tagged binary stream through Serialize, and each of these
 * calls the same method on every child in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvnoRa {
	public class ASongInfo {
		public int song_id;
		public int genre_id;
		public int state;
	}
	public class ASessionDuration{
		public int duration;
	}
	namespace SimpleJSON {
		public static class JSON {
			public static JSONNode Parse (string aJSON) {
				return JSONNode.Parse (aJSON);
			}
		}
		public class JSONArray : JSONNode, IEnumerable {
			private List<JSONNode> m_List = new List<JSONNode>();
			
			public override JSONNode this [int aIndex] {
				get {
					// Out-of-range reads return a new JSONLazyCreator bound to this array rather
					// than throwing.
					if (aIndex < 0 || aIndex >= m_List.Count)
						return new JSONLazyCreator(this);
					return m_List[aIndex];
				}
				set {
					// An out-of-range index appends instead of failing, so arr[-1] = x and
					// arr[Count] = x both add x at the end.
					if (aIndex < 0 || aIndex >= m_List.Count)
						m_List.Add(value);
					else
						m_List[aIndex] = value;
				}
			}
			
			/// <summary>
			/// The key is ignored: reading always gives a new JSONLazyCreator, and writing always
			/// appends.
			/// </summary>
			public override JSONNode this [string aKey] {
				get {
					return new JSONLazyCreator(this);
				}
				set {
					m_List.Add(value);
				}
			}
			
			public override int Count {
				get { return m_List.Count; }
			}
			
			
			public override void Add (string aKey, JSONNode aItem){
				m_List.Add(aItem);
			}
			public override JSONNode Remove (int aIndex) {
				if (aIndex < 0 || aIndex >= m_List.Count)
					return null;
				JSONNode tmp = m_List[aIndex];
				m_List.RemoveAt(aIndex);
				return tmp;
			}
			public override JSONNode Remove (JSONNode aNode) {
				// List.Remove drops only the first equal entry, and the argument is returned
				// whether or not it was present.
				m_List.Remove(aNode);
				return aNode;
			}
			
			public override IEnumerable<JSONNode> Children {
				get {
					foreach(JSONNode N in m_List)
						yield return N;
				}
			}
			public IEnumerator GetEnumerator () {
				foreach(JSONNode N in m_List)
					yield return N;
			}
			
			public override string ToString () {
				string tmp = "[ ";
				foreach (JSONNode N in m_List) {
					// tmp stays "[ " until the first child is written, so the separator goes only
					// before the second and later children.
					if (tmp.Length > 2)
						tmp += ", ";
					tmp += N.ToString ();
				}
				tmp += " ]";
				return tmp;
			}
			public override string ToString (string aPrefix) {
				string tmp = "[ ";
				foreach (JSONNode N in m_List) {
					if (tmp.Length > 3)
						tmp += ", ";
					tmp += "\n" + aPrefix + "   ";
					tmp += N.ToString (aPrefix + "   ");
				}
				tmp += "\n" + aPrefix + "]";
				return tmp;
			}
			public override string ToJSON (int prefix) {
				// Children are indented by (prefix + 1) * 2 spaces, e.g. 2 at prefix 0 and 4 at
				// prefix 1, and the closing bracket uses the same indent.
				string s = new string (' ', (prefix + 1) * 2);
				string tmp = "[ ";
				foreach (JSONNode N in m_List) {
					if (tmp.Length > 3)
						tmp += ", ";
					tmp += "\n" + s;
					tmp += N.ToJSON (prefix + 1);
					
				}
				tmp += "\n" + s + "]";
				return tmp;
			}
			public override void Serialize (System.IO.BinaryWriter aWriter) {
				// Layout: one tag byte, the child count as a 4-byte int from BinaryWriter, then
				// each child's own serialization in list order.
				aWriter.Write ((byte)JSONBinaryTag.Array);
				aWriter.Write (m_List.Count);
				for (int i = 0; i < m_List.Count; i++) {
					m_List [i].Serialize (aWriter);
				}
			}
		}
	}
}
