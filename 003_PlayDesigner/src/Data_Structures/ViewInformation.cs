/*
 * Describes one camera view of the model: its name, target, camera placement and angles,
 * projection type, render flag and output resolution. It reports Name changes through
 * INotifyPropertyChanged. It offers two persistence forms: a semicolon-separated string written by
 * ToString and read back by Parse, and an XML element written by Save and read back by Load. Both
 * forms carry only some of the properties; CameraPosition, CameraWidth, CameraType and CanModify
 * appear in neither.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using PlayDesigner.Interfaces;
using System.Globalization;
using System.Xml.Linq;

namespace PlayDesigner.Data_Structures
{
    public class ViewInformation : INotifyPropertyChanged, IXmlSerializable
    {
        private string _name;
        private bool _Render= false;
        /// <summary>
        /// Default resolution text, used until Load or the setter replaces it; the shown code keeps
        /// it as text and never parses it.
        /// </summary>
        private string _Resolution = "3200x2400";
        private Point3D _CameraPosition = new Point3D();
        public double _CameraWidth = 500;
        private bool _CanModify = true;
        /// <summary>
        /// New views default to a perspective camera; the full constructor and Clone overwrite
        /// this.
        /// </summary>
        private CameraEnum _CameraType = CameraEnum.Perspective;

        public enum CameraEnum
        {
            Perspective,
            Orthographic
        }
        public string Name
        {
            get { return _name; }
            // The field is stored before the event is raised, so handlers that read Name during it
            // see the new value.
            set
            {
                // Assigning the current value raises no event.
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
                _name = value;
            }
        }

        public bool Render
        {
            get { return _Render; }
            set { _Render = value; }
        }

        public string Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }


        public Point3D Target { get; set; }
        public Point3D CameraPosition
        {
            get { return _CameraPosition; }
            set { _CameraPosition = value; }
        }
        public double CameraDistance { get; set; }
        public double CameraAngle { get; set; }
        public double CameraWidth
        {
            get { return _CameraWidth; }
            set { _CameraWidth = value; }
        }
        public double RotationAngle { get; set; }
        public bool IsFixedView { get; set; }

        /// <summary>
        /// This is a final view that can not be re-modified and impacts the way that we draw the highlights in the window.
        /// </summary>
        public bool CanModify
        {
            get { return _CanModify; }
            set { _CanModify = value; }
        }

        public CameraEnum CameraType
        {
            get { return _CameraType; }
            set { _CameraType = value; }
        }

        public ViewInformation()
        {

        }

        /// <summary>
        /// Assigns _name directly, so construction raises no PropertyChanged; Resolution and
        /// IsFixedView keep their defaults.
        /// </summary>
        public ViewInformation(string name,bool render ,Point3D target, Point3D cameraPosition, double cameraDistance, double cameraAngle, double rotationAngle, double cameraWidth, CameraEnum cameraType, bool canModify)
        {
            _name = name;
            Render = render;
            Target = target;
            CameraPosition = cameraPosition;
            CameraDistance = cameraDistance;
            CameraAngle = cameraAngle;
            RotationAngle = rotationAngle;
            CameraWidth = cameraWidth;
            CameraType = cameraType;
            CanModify = canModify;
        }

        /// <summary>
        /// Point3D is a struct, so the copy's Target and CameraPosition are independent values. The
        /// copy starts with no PropertyChanged handlers, so assigning Name through its setter
        /// raises nothing.
        /// </summary>
        public ViewInformation Clone()
        {
            ViewInformation v = new ViewInformation()
            {
                Name=this.Name,
                Render = this.Render,
                Target = this.Target,
                CameraPosition = this.CameraPosition,
                CameraDistance=this.CameraDistance,
                CameraAngle=this.CameraAngle,
                RotationAngle=this.RotationAngle,
                CameraWidth=this.CameraWidth,
                CameraType=this.CameraType,
                CanModify=this.CanModify,
            };

            return v;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes five semicolon-separated fields: name, target, distance, angle and rotation.
        /// Target uses the invariant culture, which puts commas between coordinates and never
        /// clashes with the semicolon; the three numbers use the current culture. For example, a
        /// view named Front at target (0,0,0) with distance 100, angle 30 and rotation 45 gives
        /// "Front;0,0,0;100;30;45".
        /// </summary>
        public override string ToString()
        {
            return Name + ";" + Target.ToString(CultureInfo.InvariantCulture) + ";" + CameraDistance.ToString() + ";" + CameraAngle.ToString() + ";" +
                RotationAngle.ToString();
        }

        /// <summary>
        /// Reads back the string from ToString, taking fields 0, 2, 3 and 4 and skipping the target
        /// at index 1, so Target stays at its default. Numbers are parsed with the current culture,
        /// matching how ToString wrote them. Fewer than five fields throws
        /// IndexOutOfRangeException, and a non-numeric field throws FormatException. The result is
        /// marked as a fixed view.
        /// </summary>
        public static ViewInformation Parse(string source)
        {
            ViewInformation info = new ViewInformation();
            string[] substrings = source.Split(';');

            info.Name = substrings[0];
            info.CameraDistance = double.Parse(substrings[2]);
            info.CameraAngle = double.Parse(substrings[3]);
            info.RotationAngle = double.Parse(substrings[4]);
            info.IsFixedView = true;

            return info;
        }

        /// <summary>
        /// XElement writes the numbers and the boolean in XML's culture-independent form, which
        /// Load reads back with the invariant culture and Convert.ToBoolean.
        /// </summary>
        public XElement Save()
        {
            System.Xml.Linq.XElement element = new XElement("AlternateView",
                new XElement("Name", this.Name),
                new XElement("Render", this.Render),
                new XElement("Resolution", this.Resolution),
                new XElement("Target", this.Target.ToString(CultureInfo.InvariantCulture)),
                new XElement("CameraDistance", this.CameraDistance),
                new XElement("CameraAngle", this.CameraAngle),
                new XElement("RotationAngle", this.RotationAngle)
                );

            return element;
         }

        /// <summary>
        /// Reads each child only if it is present, so a missing element leaves that property
        /// unchanged. Name is written to the field directly, so loading raises no PropertyChanged.
        /// Any parse error is caught and stops loading at that element: properties read before it
        /// keep their new values, and later ones keep their previous values.
        /// </summary>
        public void Load(XElement element)
        {
            try
            {
                if (element.Element("Name") != null) this._name = element.Element("Name").Value;
                if (element.Element("Render") != null) this.Render = Convert.ToBoolean(element.Element("Render").Value);
                if (element.Element("Resolution") != null) this.Resolution = element.Element("Resolution").Value;
                if (element.Element("Target") != null) this.Target = Point3D.Parse(element.Element("Target").Value);
                if (element.Element("CameraDistance") != null)
                    this.CameraDistance = Double.Parse(element.Element("CameraDistance").Value, CultureInfo.InvariantCulture);
                if (element.Element("CameraAngle") != null) this.CameraAngle = Double.Parse(element.Element("CameraAngle").Value, CultureInfo.InvariantCulture);
                if (element.Element("RotationAngle") != null)
                    this.RotationAngle = Double.Parse(element.Element("RotationAngle").Value, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name when at least one handler is
        /// attached; with none attached it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String property)
        {
            if (null != PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
