using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures
{
    public partial class TopViewSiteComponent
    {
        /// <summary>
        /// The design tab the structure comes from; its TopViewSiteComponentElement keeps where
        /// the structure stands on the site plan.
        /// </summary>
        public DesignTab AssociatedDesignTab { get; set; }
    }
}
