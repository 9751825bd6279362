/*
 * Describes one saved camera view with a name, target, distance, angles, output resolution and
 * camera kind, and moves it between objects, a ';'-separated string and an XML element. ToString
 * and Parse form a short text path, Save and Load an XML path, and each carries only some of the
 * fields. Only the Name setter raises PropertyChanged, and only when the value differs, so
 * bindings see no other property change. The constructor and Load write the name field directly
 * and raise no event.
 */
using PlayDesigner.Interfaces;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace PlayDesigner.Data_Structures
{
    public class ViewInfo : INotifyPropertyChanged, IXmlSerializable
    {
        public enum CameraEnum
        {
            Perspective, Orthographic
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // Setting the same name again raises nothing, so listeners only hear real renames.
                if (value != _name)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
                _name = value;
            }
        }

        private bool _Render = false;
        public bool Render
        {
            get { return _Render; }
            set { _Render = value; }
        }

        private string _Resolution = "3200x2400";
        public string Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }

        public Point3D Target { get; set; }

        private Point3D _CameraPosition = new Point3D();

        public Point3D CameraPosition
        {
            get { return _CameraPosition; }
            set { _CameraPosition = value; }
        }

        public double CameraDistance { get; set; }

        public double CameraAngle { get; set; }

        public double CameraWidth { get; set; }

        public double RotationAngle { get; set; }

        public bool IsFixedView { get; set; }

        private bool _CanModify = true;
        public bool CanModify
        {
            get { return _CanModify; }
            set { _CanModify = value; }
        }

        private CameraEnum _CameraType = CameraEnum.Perspective;
        public CameraEnum CameraType
        {
            get { return _CameraType; }
            set { _CameraType = value; }
        }

        /// <summary>
        /// Assigns _name directly rather than through Name, so building a view never raises
        /// PropertyChanged; listeners cannot be attached yet anyway.
        /// </summary>
        public ViewInfo(string name, bool render, Point3D target, Point3D cameraPosition,
            double cameraDistance, double cameraAngle, double rotationAngle, double cameraWidth,
            CameraEnum cameraType, bool canModify)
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

        public ViewInfo()
        { }

        public event PropertyChangedEventHandler PropertyChanged;

        
        /// <summary>
        /// Fields are joined by ';' in the order name, target, distance, angle, rotation. Target
        /// uses the invariant culture, so its separators never add a ';'; the other numbers use
        /// the current culture.
        /// </summary>
        public override string ToString()
        {
            return Name + ";" + Target.ToString(CultureInfo.InvariantCulture)
                + ";" + CameraDistance.ToString()
                + ";" + CameraAngle.ToString()
                + ";" + RotationAngle.ToString();
        }

        /// <summary>
        /// Splits on ';' and reads indexes 0, 2, 3 and 4 only, so input must have at least five
        /// fields or indexing throws IndexOutOfRangeException. For "Front;1,2,3;10;45;0" it yields
        /// Name "Front", distance 10, angle 45 and rotation 0.
        /// </summary>
        public static ViewInfo Parse(string source)
        {
            ViewInfo v = new ViewInfo();
            var s = source.Split(';');
            v.Name = s[0];
            // Double.Parse uses the current culture here, matching ToString, so text written and
            // read under the same locale round-trips; under a comma-decimal locale "10,5" parses
            // but "10.5" does not.
            v.CameraDistance = Double.Parse(s[2]);
            v.CameraAngle = Double.Parse(s[3]);
            v.RotationAngle = Double.Parse(s[4]);
            // Every view built from text is marked fixed, whatever the string held.
            v.IsFixedView = true;
            return v;
        }

        /// <summary>
        /// Writes name, render flag, resolution, target and the three camera numbers. XElement
        /// formats doubles and bools through XML rules, so "true" and "12.5" come out
        /// locale-independent and Load can read them with the invariant culture.
        /// </summary>
        public XElement Save()
        {
            XElement alternateViewXml = new XElement("AlternateView",
                            new XElement("Name", Name),
                            new XElement("Render", Render),
                            new XElement("Resolution", Resolution),
                            new XElement("Target", Target.ToString(CultureInfo.InvariantCulture)),
                            new XElement("CameraDistance", CameraDistance),
                            new XElement("CameraAngle", CameraAngle),
                            new XElement("RotationAngle", RotationAngle));
            return alternateViewXml;
        }

        /// <summary>
        /// Each child element is optional: a missing one leaves the current value. All failures are
        /// swallowed, so a bad value stops reading at that element and the fields already read
        /// before it stay set.
        /// </summary>
        public void Load(XElement element)
        {
            try
            {
                if (element.Element("Name") != null)
                    _name = element.Element("Name").Value;
                if (element.Element("Render") != null)
                    Render = Convert.ToBoolean(element.Element("Render").Value);
                if (element.Element("Resolution") != null)
                    Resolution = element.Element("Resolution").Value;
                // Point3D.Parse reads the invariant-culture form written by Save, for example
                // "1,2,3".
                if (element.Element("Target") != null)
                    Target = Point3D.Parse(element.Element("Target").Value);
                // The camera numbers are read with the invariant culture to match how XElement
                // wrote them, so "12.5" loads as 12.5 under any locale.
                if (element.Element("CameraDistance") != null)
                    CameraDistance = double.Parse(element.Element("CameraDistance").Value, CultureInfo.InvariantCulture);
                if (element.Element("CameraAngle") != null)
                    CameraAngle = double.Parse(element.Element("CameraAngle").Value, CultureInfo.InvariantCulture);
                if (element.Element("RotationAngle") != null)
						RotationAngle = double.Parse(element.Element("RotationAngle").Value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
			{ }
		}

        private void NotifyPropertyChanged(string property)
        {
            // Without subscribers the event is null, so this check avoids a NullReferenceException
            // when nobody listens.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
