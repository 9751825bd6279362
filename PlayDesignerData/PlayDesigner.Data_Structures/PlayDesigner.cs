using System;

namespace PlayDesigner.Controls
{
    /// <summary>
    /// Specifies where to draw the arrowheads for a dimension line. This enumeration has a System.FlagsAttribute attribute that allows a bitwise combination of its member values.
    /// </summary>
    [global::System.Flags()]
    public enum ArrowEnds
    {
        /// <summary>
        /// Draw no arrowheads.
        /// </summary>
        None = 0,

        /// <summary>
        /// Draw an arrowhead at the start of the dimension line. This value is equal to the Begin enumeration value.
        /// </summary>
        Start = 1,

        /// <summary>
        /// Draw an arrowhead at the start of the dimension line. This value is equal to the Start enumeration value.
        /// </summary>
        Begin = 1,

        /// <summary>
        /// Draw an arrowhead at the end of the dimension line.
        /// </summary>
        End = 2,

        /// <summary>
        /// Draw arrowheads at both ends of the dimension line.
        /// </summary>
        Both = 3,
    }

    /// <summary>
    /// The 3D selection events carry the visual itself, not a data object, so handlers must map it
    /// back to their own model.
    /// </summary>
    public delegate void ComponentDeselectedEventHandler(object sender, System.Windows.Media.Media3D.ModelVisual3D modelVisual3D);

    /// <summary>
    /// The Site variants are separate delegate types, so site handlers and ordinary component
    /// handlers cannot be attached to each other's events.
    /// </summary>
    public delegate void ComponentDeselectedSiteEventHandler(object sender, System.Windows.Media.Media3D.ModelVisual3D modelVisual3D);

    public delegate void ComponentSelectedEventHandler(object sender, System.Windows.Media.Media3D.ModelVisual3D modelVisual3D);

    public delegate void ComponentSelectedSiteEventHandler(object sender, System.Windows.Media.Media3D.ModelVisual3D modelVisual3D);
}

namespace PlayDesigner.Data_Structures
{
    /// <summary>
    /// File type of images.
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Bitmap image file type.
        /// </summary>
        BMP,

        /// <summary>
        /// Joint Photographic Experts Group image file type. Common image type.
        /// </summary>
        JPG,

        /// <summary>
        /// Portable Network Graphics image file type, accepts transparencies.
        /// </summary>
        PNG
    }

    /// <summary>
    /// Picks the upload path for exported files.
    /// </summary>
    public enum ServerType
    {
        /// <summary>
        /// SSH File Transfer Protocol.
        /// </summary>
        SFTP,

        /// <summary>
        /// Amazon Web Services Simple Storage Service.  
        /// </summary>
        S3
    }

    /// <summary>
    /// Says whether a field holds text or a color.
    /// </summary>
    public enum FieldTypes
    {
        /// <summary>
        /// Text values.
        /// </summary>
        Text,

        /// <summary>
        /// Color values.
        /// </summary>
        Color
    }

    /// <summary>
    /// Level of priority of a logging event.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Information only.
        /// </summary>
        Info,

        /// <summary>
        /// Troubleshooting data.
        /// </summary>
        Debug,

        /// <summary>
        /// Not working correctly.
        /// </summary>
        Error,

        /// <summary>
        /// Warning.
        /// </summary>
        Warning,
    }

    /// <summary>
    /// Type of footing.
    /// </summary>
    public enum MateClass
    {
        POST,

        MATE
    }

    /// <summary>
    /// One value per kind of drawing the tool produces. Each footing variant is a separate member,
    /// not a flag combined with its base view.
    /// </summary>
    public enum OutputType
    {
        SITEPLAN,

        TOPVIEW,

        TOPVIEWFOOTINGS,

        SITEPLANFOOTINGS,

        RENDEREDVIEW,

        ELEVATIONS
    }

    /// <summary>
    /// Dots per inch calculation type.
    /// </summary>
    public enum DpiType
    {
        /// <summary>
        /// Dots per inch calculation type with considering the scale of the UI.
        /// </summary>
        Effective,

        Angular,

        /// <summary>
        /// Dots per inch calculation type without considering the scale of the UI.
        /// </summary>
        Raw
    }

    /// <summary>
    /// Level of access a user will have.
    /// </summary>
    public enum UserEnum
    {
        /// <summary>
        /// Sales representative level of access.
        /// </summary>
        Rep,

        /// <summary>
        /// Internal employee level of access.
        /// </summary>
        Internal,

        /// <summary>
        /// Franchise owner level of access.
        /// </summary>
        Sold,

        /// <summary>
        /// Top level of access to the program.
        /// </summary>
        Administrator,

        /// <summary>
        /// Members get implicit integer values from their position, so inserting a member earlier
        /// shifts the numbers of all members after it.
        /// </summary>
        Developer,

        Unknown
    }
}

namespace PlayDesigner.Interfaces
{
    /// <summary>
    /// This interface is separate from the framework's System.Xml.Serialization.IXmlSerializable; a
    /// file that imports that namespace too will find the bare name ambiguous.
    /// </summary>
    public interface IXmlSerializable
    {
        /// <summary>
        /// Writes the object's state as one XML element.
        /// </summary>
        System.Xml.Linq.XElement Save();

        /// <summary>
        /// Restores state from an element of the kind Save writes.
        /// </summary>
        void Load(System.Xml.Linq.XElement element);
    }
}

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// Specifies where to draw the arrowheads for a dimension line. This enumeration has a System.FlagsAttribute attribute that allows a bitwise combination of its member values.
    /// </summary>
    [global::System.Flags()]
    public enum ArrowEnds
    {
        /// <summary>
        /// Draw no arrowheads.
        /// </summary>
        None = 0,

        /// <summary>
        /// Draw an arrowhead at the start of the dimension line. This value is equal to the Begin enumeration value.
        /// </summary>
        Start = 1,

        /// <summary>
        /// Draw an arrowhead at the start of the dimension line. This value is equal to the Start enumeration value.
        /// </summary>
        Begin = 1,

        /// <summary>
        /// Draw an arrowhead at the end of the dimension line.
        /// </summary>
        End = 2,

        /// <summary>
        /// Draw arrowheads at both ends of the dimension line.
        /// </summary>
        Both = 3,
    }
}
