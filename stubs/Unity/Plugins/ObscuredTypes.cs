// Stand-in for CodeStage Anti-Cheat's obscured types: the game only imports the namespace;
// ObscuredInt keeps its value XOR-ed with a random key and gives it back plain.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        static readonly Random keys = new Random();
        int key, hidden;

        ObscuredInt(int value) { key = keys.Next(); hidden = value ^ key; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hidden ^ value.key; }
        public override string ToString() { return ((int)this).ToString(); }
    }
}
