using System.Collections.Generic;

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Compares placed components by their ID, so that one component reached by two searches
    /// (e.g. a deck that is both transfer- and ramp-accessible) counts once.
    /// </summary>
    public class Component2DComparer : IEqualityComparer<Component2D>
    {
        public bool Equals(Component2D x, Component2D y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (x == null || y == null)
                return false;
            return x.ID == y.ID;
        }

        public int GetHashCode(Component2D obj)
        {
            return obj == null ? 0 : obj.ID.GetHashCode();
        }
    }
}
