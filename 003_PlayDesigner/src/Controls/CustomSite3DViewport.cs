namespace PlayDesigner.Controls
{
    /// <summary>
    /// The base of the site plan's 3D view (SiteViewport3D). It is the design viewport: every
    /// member the site view uses (cameras, Target, RotationAngle, extents, selection boxes,
    /// TransformBounds) is Custom3DViewport's.
    /// </summary>
    public class CustomSite3DViewport : Custom3DViewport
    {
    }
}
