using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoRa.SimpleJSON
{
	/// <summary>
	/// A JSON object: named children in the order they were added. Reading a missing key gives a
	/// JSONLazyCreator that adds the key when a value is set through it.
	/// </summary>
	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				if (m_Dict.TryGetValue(aKey, out node))
					return node;
				return new JSONLazyCreator(this, aKey);
			}
			set { m_Dict[aKey] = value; }
		}

		public override JSONNode this[int aIndex]
		{
			get
			{
				if (aIndex < 0 || aIndex >= m_Dict.Count)
					return null;
				return m_Dict.ElementAt(aIndex).Value;
			}
			set
			{
				if (aIndex >= 0 && aIndex < m_Dict.Count)
					m_Dict[m_Dict.ElementAt(aIndex).Key] = value;
			}
		}

		public override int Count
		{
			get { return m_Dict.Count; }
		}

		/// <summary>
		/// An existing key is replaced; an empty key gets a generated unique one.
		/// </summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey))
				aKey = Guid.NewGuid().ToString();
			m_Dict[aKey] = aItem;
		}

		public override IEnumerable<JSONNode> Children
		{
			get { return m_Dict.Values; }
		}

		public override string ToString()
		{
			return "{" + string.Join(", ", m_Dict.Select(N => "\"" + Escape(N.Key) + "\":" + N.Value.ToString())) + "}";
		}

		public override string ToString(string aPrefix)
		{
			string inner = aPrefix + "   ";
			return "{ " + string.Join(", ", m_Dict.Select(N => "\n" + inner + "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(inner))) + "\n" + aPrefix + "}";
		}

		/// <summary>
		/// Each child on its own line, indented two spaces per level.
		/// </summary>
		public override string ToJSON(int prefix)
		{
			string s = new string(' ', (prefix + 1) * 2);
			return "{ " + string.Join(", ", m_Dict.Select(N => "\n" + s + "\"" + Escape(N.Key) + "\" : " + N.Value.ToJSON(prefix + 1))) + "\n" + s + "}";
		}

		public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach (KeyValuePair<string, JSONNode> N in m_Dict)
			{
				aWriter.Write(N.Key);
				N.Value.Serialize(aWriter);
			}
		}
	}
}
