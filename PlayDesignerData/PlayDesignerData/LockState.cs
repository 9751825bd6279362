namespace PlayDesignerData
{
    /// <summary>
    /// The lock of a design tab.
    /// The code base spells the same state several ways; every spelling is a member, and the ones that
    /// mean the same share a value. ToString gives the name a binary search over the sorted values
    /// lands on first (.NET Framework's Enum.GetName); the declaration order puts "Unlocked" and "Locked" there.
    /// </summary>
    public enum LockState
    {
        // Open for editing.
        unlocked = 0,
        Unlock = 0,
        Open = 0,
        Normal = 0,
        Modifiable = 0,
        Unlocked = 0,
        FullAccess = 0,
        Off = 0,
        // Locked with a price and date.
        Locked = 1,
        On = 1,
        // A locked tab's fillers may be switched (the filler list is recomputed on each selection).
        Switch = 1,
    }
}
