namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// Wraps one placed Component2D for the shared-post and shared-mate searches of the 2D panel.
    /// Two wrappers are equal when they hold the same component (same ID); a wrapper also equals
    /// the bare Component2D it holds, so a list of wrappers can be asked whether it already
    /// contains a canvas child.
    /// </summary>
    public class ComponentType
    {
        #region Properties

        public Component2D Component2D { get; set; }

        #endregion

        #region Constructors

        public ComponentType(Component2D component2D)
        {
            Component2D = component2D;
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            if (obj is ComponentType other)
                return other.Component2D != null && Component2D != null && other.Component2D.ID == Component2D.ID;
            if (obj is Component2D component)
                return Component2D != null && component.ID == Component2D.ID;
            return false;
        }

        public override int GetHashCode()
        {
            return Component2D == null ? 0 : Component2D.ID.GetHashCode();
        }

        #endregion
    }
}
