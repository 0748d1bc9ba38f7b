// Stand-in for Unity's TextAsset: a text file from the Resources folder, its text and its raw bytes.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? string.Empty); }
        internal TextAsset(string name, byte[] bytes) { this.name = name; data = bytes; }

        public string text => Decode(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;

        // A UTF-8 byte-order mark is not part of the text, as in Unity.
        private static string Decode(byte[] b) =>
            b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
    }
}
