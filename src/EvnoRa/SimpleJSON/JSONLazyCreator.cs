namespace EvnoRa.SimpleJSON
{
	/// <summary>
	/// Stands for a child that does not exist yet. It reads as empty; setting a
	/// value through it adds the value to its parent (under its key, or appended when it has none)
	/// and builds any missing levels in between.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode)
		{
			m_Node = aNode;
		}

		public JSONLazyCreator(JSONNode aNode, string aKey)
		{
			m_Node = aNode;
			m_Key = aKey;
		}

		private void Set(JSONNode aVal)
		{
			if (m_Node == null)
				return;
			m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set
			{
				JSONArray array = new JSONArray();
				array.Add(null, value);
				Set(array);
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set
			{
				JSONClass obj = new JSONClass();
				obj.Add(aKey, value);
				Set(obj);
			}
		}

		public override string Value
		{
			get { return string.Empty; }
			set { Set(new JSONData(value)); }
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null)
				this[0] = aItem;
			else
				this[aKey] = aItem;
		}

		public override string ToString()
		{
			return string.Empty;
		}

		public override string ToString(string aPrefix)
		{
			return string.Empty;
		}

		public override string ToJSON(int prefix)
		{
			return string.Empty;
		}
	}
}
