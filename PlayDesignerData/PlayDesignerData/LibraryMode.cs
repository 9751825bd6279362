namespace PlayDesignerData
{
    /// <summary>
    /// Which library tree a design tab shows: the component library or the theme parts.
    /// The code base spells the same state several ways; every spelling is a member, and the ones that
    /// mean the same share a value. ToString gives the name a binary search over the sorted values
    /// lands on first (.NET Framework's Enum.GetName); the declaration order puts "_2D" and "_3D" there.
    /// </summary>
    public enum LibraryMode
    {
        // The component library (trvLibraryParts).
        Structures = 0,
        Category = 0,
        LibraryOnly = 0,
        _2D = 0,
        // The library with the theme parts (trvLibraryThemeParts).
        Theme = 1,
        _3D = 1,
        LibraryAndThemeParts = 1,
    }
}
