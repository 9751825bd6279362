namespace PlayDesignerData
{
    /// <summary>
    /// How a component or footing is mounted: in the ground, on a surface, either, or not at all.
    /// The code base spells the same state several ways; every spelling is a member, and the ones that
    /// mean the same share a value. ToString gives the name a binary search over the sorted values
    /// lands on first (.NET Framework's Enum.GetName); the declaration order puts
    /// "In_Ground", "Surface_Mount", "Both" and "NONE" there
    /// (the mounting type texts the code compares, upper-cased, with IN_GROUND and SURFACE_MOUNT).
    /// </summary>
    public enum ActiveMountEnum
    {
        // In the ground. POST/OFF: taken out of the surface-mount list; FOOTING/Standard/DEFAULT: footing sizes apply; _4x4_Mount/ANCHOR_FOOTINGS: a footing not switched to surface mount.
        InGround = 0,
        IN_GROUND = 0,
        Inground = 0,
        Inground_Net = 0,
        HDG = 0,
        POST = 0,
        OFF = 0,
        FOOTING = 0,
        In_Ground = 0,
        Standard = 0,
        DEFAULT = 0,
        STRAIGHT = 0,
        _4x4_Mount = 0,
        ANCHOR_FOOTINGS = 0,
        // Surface mounted ("-SM" parts). FOOT/ON: put in the surface-mount list; SM/DS_SM/Post/Mech: footings counted by their SM part number.
        SurfaceMount = 1,
        Surface = 1,
        SURFACE_MOUNT = 1,
        SURFACE_MOUNTS = 1,
        Surface_Mount = 1,
        SURFACEMOUNT = 1,
        SM = 1,
        DS_SM = 1,
        T_Mount = 1,
        ATRACK = 1,
        UNDERDECK = 1,
        FOOT = 1,
        ON = 1,
        Post = 1,
        Mech = 1,
        Fixed = 1,
        B_Beam_Footing = 1,
        ANGLED = 1,
        // Either mount (mounting type ANY).
        SAG = 2,
        Both = 2,
        Hybrid = 2,
        // No mount (mounting type NONE).
        NONE = 3,
        Neither = 3,
        NoMesh = 3,
    }
}
