namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The design-wide settings the library filters read (age range, system type, product type),
    /// held once for the program. They start empty and hold whatever the program sets.
    /// </summary>
    public static class KCD
    {
        public static string AgeRange { get; set; } = string.Empty;

        public static string SystemType { get; set; } = string.Empty;

        public static string ProductType { get; set; } = string.Empty;
    }
}
