namespace PlayDesignerData.XML
{
    /// <summary>
    /// Kinds of mating rule; the meaning of Value depends on which one is chosen. The
    /// component data's AllowableZOffset attribute gives an offset either way (also named
    /// AllowableZOffset and Variable), its FixedZ attribute a fixed height (also named FixedZ
    /// and Explicit).
    /// </summary>
    public enum MatingRuleType
    {
        OffsetPlus,
        OffsetMinus,
        OffsetPlusMinus,
        FixedHeight,
        AllowableZOffset = OffsetPlusMinus,
        Variable = OffsetPlusMinus,
        FixedZ = FixedHeight,
        Explicit = FixedHeight
    }
    public class MatingRule
    {
        public MatingRuleType Type { get; set; }
        public double Value { get; set; }
    }
}
