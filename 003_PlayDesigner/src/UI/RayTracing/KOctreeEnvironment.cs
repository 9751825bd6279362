namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Settings of the octree environment.
    /// Instance is the one shared copy that the settings window edits and the exporter reads; a new
    /// instance holds the defaults.
    /// </summary>
    public class KOctreeEnvironment
    {
        #region Instance

        private static readonly KOctreeEnvironment _Instance = new KOctreeEnvironment();
        public static KOctreeEnvironment Instance
        {
            get
            {
                return _Instance;
            }
        }

        #endregion

        #region Properties

        public KProperty MaxObjectsPerCell { get; set; } = new KProperty { PropertyName = "Max Objects per Cell", PropertyType = "Integer", PropertyValue = "20" };

        #endregion
    }
}
