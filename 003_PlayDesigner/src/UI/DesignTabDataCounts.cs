/*
 * Extends the inherited design-tab counts with pricing and bill-of-materials state, kept as plain
 * settable properties with defaults. Nothing here computes anything, so each value is only what
 * callers assign, and every collection starts empty rather than null.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Runtime.Serialization.Formatters.Binary;
using SQLTables;
using System.Windows;
using MathHelper;
using System.Windows.Media.Media3D;
using System.IO.Packaging;
using PlayDesignerData;
using Amazon;
using Amazon.S3.Model;
using Amazon.S3;
using PlayDesigner.UI;
using System.Runtime.CompilerServices;

namespace PlayDesigner.UI
{
    public class DesignTabDataCounts : PlayDesignerData.DesignTabCounts
    {
        /// <summary>
        /// Starts as an empty list so callers can add without a null check; the setter replaces the
        /// whole reference and will accept null.
        /// </summary>
        private List<PricingOverride> _PricingOverrides = new List<PricingOverride>();
        public List<PricingOverride> PricingOverrides
        {
            get { return _PricingOverrides; }
            set { _PricingOverrides = value; }
        }
        /// <summary>
        /// The price is kept as preformatted display text rather than a number, starting as "$
        /// 0.00", so any arithmetic must parse it first.
        /// </summary>
        private string _CurrentRetailPrice = "$ 0.00";
        public string CurrentRetailPrice
        {
            get { return _CurrentRetailPrice; }
            set { _CurrentRetailPrice = value; }
        }
        /// <summary>
        /// This and the next two surcharges default to zero, so an unset one adds nothing to any
        /// total that sums them.
        /// </summary>
        private Double _PowdercoatFinishUpcharge = 0;
        public Double PowdercoatFinishUpcharge
        {
            get { return _PowdercoatFinishUpcharge; }
            set { _PowdercoatFinishUpcharge = value; }
        }
        private Double _PowdercoatSurcharge = 0;
        public Double PowdercoatSurcharge
        {
            get { return _PowdercoatSurcharge; }
            set { _PowdercoatSurcharge = value; }
        }
        private Double _PlayTuffSurcharge = 0;
        public Double PlayTuffSurcharge
        {
            get { return _PlayTuffSurcharge; }
            set { _PlayTuffSurcharge = value; }
        }
        /// <summary>
        /// Follows the same rule as the overrides list: it starts empty and is swapped wholesale on
        /// set.
        /// </summary>
        private List<PlayDesigner.Data_Structures.Component2D> _BOM = new List<PlayDesigner.Data_Structures.Component2D>();

        public List<PlayDesigner.Data_Structures.Component2D> BOM
        {
            get { return _BOM; }
            set { _BOM = value; }
        }
        /// <summary>
        /// With string keys, Add throws on a duplicate, while the indexer overwrites the earlier
        /// value.
        /// </summary>
        private Dictionary<string, SurfaceMountType> _SurfaceMountDictionary = new Dictionary<string, SurfaceMountType>();
        public Dictionary<string, SurfaceMountType> SurfaceMountDictionary
        {
            get { return _SurfaceMountDictionary; }
            set { _SurfaceMountDictionary = value; }
        }
        /// <summary>
        /// Unlike the retail price, this auto-property has no default and starts as null.
        /// </summary>
        public string key { get; set; }

        private int _CollarCountR35 = 0;
        public int CollarCountR35
        {
            get { return _CollarCountR35; }
            set { _CollarCountR35 = value; }
        }
        private int _Points = 0;
        public int Points
        {
            get { return _Points; }
            set { _Points = value; }
        }
        /// <summary>
        /// Maps a Guid to pricing text, so its values are strings that must be parsed before they
        /// can be summed.
        /// </summary>
        private Dictionary<Guid, string> _LineByLinePricing = new Dictionary<Guid, string>();
        public Dictionary<Guid, string> LineByLinePricing
        {
            get { return _LineByLinePricing; }
            set { _LineByLinePricing = value; }
        }
    }
}
