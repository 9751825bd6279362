/*
 * Describes one requested 3D printed view, a selection flag plus a detail view name, along with a
 * comparer that treats two requests as the same view when their names match.
 */
using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    public class Requested3DPrintedView
    {
        public bool Selected { get; set; }
        public string DetailViewName { get; set; }
    }

    class Requested3DPVEqualityComparer : IEqualityComparer<Requested3DPrintedView>
    {
        /// <summary>
        /// Selected plays no part in equality, so requests with the same name count as duplicates
        /// whatever their flags.
        /// </summary>
        public bool Equals(Requested3DPrintedView x, Requested3DPrintedView y)
        {
            if (x.DetailViewName == y.DetailViewName)
                return true;
            else
                return false;
        }

        public int GetHashCode(Requested3DPrintedView obj)
        {
            if (obj == null || obj.DetailViewName == null)
                return 0;

            return obj.DetailViewName.GetHashCode();
        }
    }
}
