/*
 * Holds one surface mount's part record: three text fields, two numeric quantity fields and a map
 * of dependent components, each a plain get/set over a private field with a default, with no
 * validation.
 */
using System;
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class SurfaceMountType
    {
        public string PartNumber { 
            get { return _PartNumber; } 
            set 
            { 
                _PartNumber = value; 
            } 
        }
        public string Description { 
            get { return _Description; }
            set
            {
                _Description = value;
            }
        }
        public string SystemType { 
            get { return _SystemType; }
            set
            {
                _SystemType = value;
            }
        }
        public int Quantity { 
            get { return _Quantity; }
            set
            {
                _Quantity = value;
            }
        }
        public double Qty { 
            get { return _Qty; } 
            set 
            { 
                _Qty = value; 
            } 
        }

        /// <summary>
        /// The components that stand on this surface mount: their ID and component name.
        /// </summary>
        public Dictionary<Guid, string> Dependents
        {
            // Returns the live dictionary, so callers add or remove dependents on it directly;
            // each Guid key can appear only once.
            get { return _Dependents; }
            set
            {
                // Replaces the whole map without a null check, so a null assigned here is what the
                // getter then returns.
                _Dependents = value;
            }
        }

        /// <summary>
        /// Text fields start as "None" rather than null, so reads before any assignment still give
        /// a string.
        /// </summary>
        private string _PartNumber = "None";
        private string _Description = "None";
        private string _SystemType = "R5";
        private int _Quantity = 0;
        private double _Qty = 1;
        /// <summary>
        /// Each instance starts with its own empty map; instances share one only if the setter
        /// assigns the same dictionary to several.
        /// </summary>
        private Dictionary<Guid, string> _Dependents = new Dictionary<Guid, string>();
    }
}
