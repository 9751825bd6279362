using System.Collections.Generic;
using System.Xml.Linq;
using PlayDesigner.UI;

namespace PlayDesigner.Data_Structures
{
    public partial class TopViewSiteInformation
    {
        #region Site
        /// <summary>
        /// The dimension items of the site plan's sketch canvas, kept beside DimensionsXML.
        /// </summary>
        public List<SketchCanvasItem> Dimensions { get; set; } = new List<SketchCanvasItem>();
        #endregion

        /// <summary>
        /// Writes where each site structure stands on the site plan output tab into its design
        /// tab's TopViewSiteComponentElement (position, insertion point, rotation and transform,
        /// as the site plan saves them), so the .kcd keeps it. A structure that is not on the tab
        /// keeps its site component's placement; the bounding box saved by the site plan is kept.
        /// </summary>
        public void SaveComponentDataToDesignTab(OutputSitePlanTab tab)
        {
            foreach (TopViewSiteComponent tvsc in TopViewSiteComponents)
            {
                if (tvsc.AssociatedDesignTab == null || tvsc.Component == null)
                    continue;

                Component2D placed = tab.GetComponent2DFromID(tvsc.Component.ID) ?? tvsc.Component;

                XElement topViewSiteCompXML = new XElement("TopViewSiteComponent",
                    new XElement("PositionPoint",
                        new XAttribute("X", placed.Position.X),
                        new XAttribute("Y", placed.Position.Y)),
                    new XElement("InsertionPoint",
                        new XAttribute("X", placed.InsertionPoint.X),
                        new XAttribute("Y", placed.InsertionPoint.Y)),
                    new XElement("Rotation", placed.Rotation),
                    new XElement("Transform", placed.RenderTransform.Value.ToString()));

                if (tvsc.AssociatedDesignTab.TopViewSiteComponentElement != null && tvsc.AssociatedDesignTab.TopViewSiteComponentElement.Element("BoundingBox") != null)
                    topViewSiteCompXML.Add(new XElement(tvsc.AssociatedDesignTab.TopViewSiteComponentElement.Element("BoundingBox")));

                tvsc.AssociatedDesignTab.TopViewSiteComponentElement = topViewSiteCompXML;
            }
        }
    }
}
