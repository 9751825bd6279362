using System.Windows.Media.Media3D;

namespace PlayDesigner.Controls
{
    /// <summary>
    /// The ground under a 3D scene: a plane or the faces of a ground box, whose model the viewport
    /// builds and puts in Content. Being its own type lets the viewports find the ground among
    /// their children to colour, texture or clear it, and leave it out of the model extents.
    /// </summary>
    public class GroundPlane : ModelVisual3D
    {
    }
}
