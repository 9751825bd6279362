namespace PlayDesigner.UI
{
    public partial class DesignTab
    {
        /// <summary>
        /// True while a save of the project was asked for and has not written the KCD: CommandSave
        /// sets it on every design tab and clears it once the file is written. CloseKCD leaves the
        /// tabs open while one is set, so New and Open keep the work the save prompt could not save.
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
