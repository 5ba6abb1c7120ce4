// Stand-in for Anti-Cheat Toolkit's ObscuredInt: the int kept XOR-ed with a random key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        static readonly Random rng = new Random();
        readonly int key, hidden;
        ObscuredInt(int value) { key = rng.Next(); hidden = value ^ key; }
        /// <summary>
        /// Unlike Anti-Cheat Toolkit's ObscuredInt, this stub keeps no fake value and runs no
        /// cheating check.
        /// </summary>
        int Value => hidden ^ key;
        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt o) => o.Value;
        public bool Equals(ObscuredInt o) => Value == o.Value;
        public override bool Equals(object o) => o is ObscuredInt v && Equals(v);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
