namespace PlayDesignerData
{
    /// <summary>
    /// What an output tab zooms to: the extents of its elements or its print area.
    /// The code base spells the same state several ways; every spelling is a member, and the ones that
    /// mean the same share a value. ToString gives the name a binary search over the sorted values
    /// lands on first (.NET Framework's Enum.GetName); the declaration order puts "EXTENTS" and "PRINTAREA" there.
    /// </summary>
    public enum ZoomType
    {
        // The extents of the drawn elements.
        UIElements = 0,
        Area = 0,
        OnePointZero = 0,
        EXTENTS = 0,
        ZoomWindowInPixels = 0,
        // The print area.
        PRINTAREA = 1,
        PrintArea = 1,
    }
}
