/*
 * Keeps one leaf's text and always writes it as a quoted, escaped string. The prefix and indent
 * overloads ignore their argument, and Serialize writes the Value tag byte before the string.
 */
namespace EvnoRa.SimpleJSON
{
	/// <summary>
	/// A leaf holding its value as text.
	/// </summary>
	public class JSONData : JSONNode
	{
		private string m_Data;

		public JSONData(string aData)
		{
			m_Data = aData;
		}

		public override string Value
		{
			get { return m_Data; }
			set { m_Data = value; }
		}

		public override string ToString()
		{
			return "\"" + Escape(m_Data) + "\"";
		}

		public override string ToString(string aPrefix)
		{
			return ToString();
		}

		public override string ToJSON(int prefix)
		{
			return ToString();
		}

		public override void Serialize(System.IO.BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}
}
