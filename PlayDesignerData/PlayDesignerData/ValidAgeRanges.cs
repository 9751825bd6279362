namespace PlayDesignerData
{
    /// <summary>
    /// The age ranges a design may be made for. The names are the upper-cased AgeRange texts of the
    /// design files (e.g. "Age5_12" → AGE5_12), so a range is valid when its upper-cased text is a
    /// name here.
    /// </summary>
    public enum ValidAgeRanges
    {
        AGE6_23,
        AGE2_5,
        AGE2_12,
        AGE5_12,
        AGE9_14,
        AGE13PLUS,
        AGE14PLUS,
    }
}
