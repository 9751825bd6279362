using System;
using System.Collections.Generic;
using PlayDesignerData;
using PlayDesigner.UI;

namespace PlayDesigner.UI
{
    /// <summary>
    /// This class carries pricing, surcharges, parts and mount data alongside the inherited counts.
    /// Every collection starts empty rather than null, and the retail price text starts as "$
    /// 0.00". Readers can therefore enumerate and display without null checks unless a setter is
    /// handed null. CollarCountR35 and Points here are separate storage from the members of the
    /// same name on DesignTabInformation, and nothing in this class copies between them.
    /// LineByLinePricing is keyed by Guid and SurfaceMountDictionary by string, so adding a key
    /// already present throws.
    /// </summary>
    public class DesignTabDataCounts : DesignTabCounts
    {
        /// <summary>
        /// Pricing Rules to Apply to This Design
        /// </summary>
        /// <remarks>
        /// Usually Empty Unless Copying from One Design to Another Design
        /// </remarks>
        public List<PricingOverride> PricingOverrides { get { return _PricingOverrides; } set { _PricingOverrides = value; } }

        /// <summary>
        /// Current Retail Price of the Design Based on Available Pricing Data
        /// </summary>
        /// <remarks>
        /// Empty If no Pricing Data is Availalbe
        /// </remarks>
        public string CurrentRetailPrice { get { return _CurrentRetailPrice; } set { _CurrentRetailPrice = value; } }

        /// <summary>
        /// Key
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// Powdercoat Finish Upcharge
        /// </summary>
        public double PowdercoatFinishUpcharge { get { return _PowdercoatFinishUpcharge; } set { _PowdercoatFinishUpcharge = value; } }

        /// <summary>
        /// Powdercoat Surcharge
        /// </summary>
        public double PowdercoatSurcharge { get { return _PowdercoatSurcharge; } set { _PowdercoatSurcharge = value; } }

        /// <summary>
        /// PlayTuff Surcharge
        /// </summary>
        public double PlayTuffSurcharge { get { return _PlayTuffSurcharge; } set { _PlayTuffSurcharge = value; } }

        /// <summary>
        /// CollarCountR35
        /// </summary>
        public int CollarCountR35 { get { return _CollarCountR35; } set { _CollarCountR35 = value; } }

        /// <summary>
        /// BOM
        /// </summary>
        public List<Component2D> BOM { get { return _BOM; } set { _BOM = value; } }

        /// <summary>
        /// Points
        /// </summary>
        public int Points { get { return _Points; } set { _Points = value; } }

        /// <summary>
        /// SurfaceMountDictionary
        /// </summary>
        public Dictionary<string, SurfaceMountType> SurfaceMountDictionary { get { return _SurfaceMountDictionary; } set { _SurfaceMountDictionary = value; } }

        /// <summary>
        /// LineByLinePricing
        /// </summary>
        public Dictionary<Guid, string> LineByLinePricing { get { return _LineByLinePricing; } set { _LineByLinePricing = value; } }

        /// <summary>
        /// Pricing Rules to Apply to This Design
        /// </summary>
        /// <remarks>
        /// Usually Empty Unless Copying from One Design to Another Design
        /// </remarks>
        private List<PricingOverride> _PricingOverrides = new List<PricingOverride>();

        /// <summary>
        /// Current Retail Price of the Design Based on Available Pricing Data
        /// </summary>
        /// <remarks>
        /// Empty If no Pricing Data is Availalbe
        /// </remarks>
        private string _CurrentRetailPrice = "$ 0.00";

        /// <summary>
        /// Powdercoat Finish Upcharge
        /// </summary>
        private double _PowdercoatFinishUpcharge = 0d;

        /// <summary>
        /// Powdercoat Surcharge
        /// </summary>
        private double _PowdercoatSurcharge = 0d;

        /// <summary>
        /// PlayTuff Surcharge
        /// </summary>
        private double _PlayTuffSurcharge = 0d;

        /// <summary>
        /// CollarCountR35
        /// </summary>
        private int _CollarCountR35 = 0;

        /// <summary>
        /// BOM
        /// </summary>
        private List<Component2D> _BOM = new List<Component2D>();

        /// <summary>
        /// Points
        /// </summary>
        private int _Points = 0;

        /// <summary>
        /// SurfaceMountDictionary
        /// </summary>
        private Dictionary<string, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<string, SurfaceMountType>();

        /// <summary>
        /// LineByLinePricing
        /// </summary>
        private Dictionary<Guid, string> _LineByLinePricing = new Dictionary<Guid, string>();
    }
}
