namespace PlayDesignerData
{
    /// <summary>
    /// Units of a dimension: imperial (architectural feet and inches) or metric.
    /// The code base spells the same state several ways; every spelling is a member, and the ones that
    /// mean the same share a value. ToString gives the name a binary search over the sorted values
    /// lands on first (.NET Framework's Enum.GetName); the declaration order puts
    /// "English" and "Metric" there
    /// (the texts the design file readers compare).
    /// </summary>
    public enum DimUnitType
    {
        // Imperial: feet and inches.
        Imperial = 0,
        Arch = 0,
        Feet = 0,
        ENG = 0,
        Inches = 0,
        English = 0,
        Inch = 0,
        INCHES = 0,
        // Metric: metres.
        Metric = 1,
        Meters = 1,
        ME = 1,
    }
}
