// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredInt: the value is kept XOR-ed with a random key of its own, so
// it never sits plainly in memory; it converts to and from int implicitly as the toolkit's type does.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        private int cryptoKey;
        private int hiddenValue;

        private ObscuredInt(int value)
        {
            cryptoKey = Random.Shared.Next(1, int.MaxValue);
            hiddenValue = value ^ cryptoKey;
        }

        private int Value
        {
            get { return hiddenValue ^ cryptoKey; }
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Value + 1);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public string ToString(string format)
        {
            return Value.ToString(format);
        }
    }
}
