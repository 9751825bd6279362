namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// The product types a design tab holds (KCD ProductType). The quote windows list them
    /// humanized ("Fitness_Equipment" shows as "Fitness-Equipment") in the product-type picker of
    /// a new line item.
    /// </summary>
    public enum pType
    {
        Structure,
        Freestanding,
        Swings,
        Fitness_Equipment,
        Site_Furnishings
    }
}
