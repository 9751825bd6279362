namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Column positions of the pipe-separated AX item export, in the order of its header:
    /// ItemId, ItemName, SalesPrice, CostPrice, DateFileGenerated, ProductDimensionGroup,
    /// ConfigurationTechnology.
    /// </summary>
    public enum AXITEMCOLUMNENUM
    {
        ITEMID,
        ITEMNAME,
        SALESPRICE,
        COSTPRICE,
        DATFILEGENERATED,
        PRODUCTDIMENSIONGROUP,
        CONFIGURATIONTECHNOLOGY
    }
}
