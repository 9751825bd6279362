using System;

namespace LibraryManager.DataStructures
{
    /// <summary>
    /// Kinds of mating rule; the meaning of Value depends on which one is chosen.
    /// </summary>
    public enum MatingRuleType
    {
        OffsetPlus,
        OffsetMinus,
        OffsetPlusMinus,
        FixedHeight
    }
    public class MatingRule
    {
        public MatingRuleType Type { get; set; }
        public double Value { get; set; }
    }
}
