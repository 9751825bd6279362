namespace PlayDesigner.UI
{
    public partial class DesignTab
    {
        /// <summary>
        /// True while the tab holds changes that are not saved; CloseKCD leaves the tabs open while
        /// one is set, so the save prompt can deal with it.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Brings the tab's structure figures (weight, capacity and, when asked, the price) up to
        /// date when the tab is selected again.
        /// </summary>
        public void RefreshTab(bool calculatePrice)
        {
            DesignTabFunctions.RefreshStructure(this, false, calculatePrice);
        }
    }
}
