/*
 * Holds where one post sits in a design and which model file and mount setting it uses, and turns
 * that record into an XML element and back. Save writes six child elements: Filename, Position,
 * PostID, HeightOffset, PostOverrideColor and ActiveMount. Load reads them back by the same names,
 * so a renamed element in one method must be renamed in the other. SystemType is not written by
 * Save or read by Load. A post counts as present only while PostID holds a non-empty Guid.
 */
namespace PlayDesigner.Data_Structures {
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Xml.Linq;
	using PlayDesigner.Interfaces;
	using PlayDesignerData;

	public class PostInformation :IXmlSerializable{

		Guid _PostID = Guid.Empty;
		string _SystemType = string.Empty;
		string _Filename = string.Empty;
		ActiveMountEnum _ActiveMount = ActiveMountEnum.Both;
		string _PostOverrideColor = string.Empty;
		
		
		public Guid PostID {
			get { return _PostID; }
			set { _PostID = value; }
		}
		public Point Position { get; set; }
		public int HeightOffset { get; set; }
		public string SystemType {
			get { return _SystemType; }
			set { _SystemType = value; }
		}

		public string Filename {
			get { return _Filename; }
			set { _Filename = value; }
		}

		public ActiveMountEnum ActiveMount {
			get { return _ActiveMount; }
			set { _ActiveMount = value; }
		}


		public string PostOverrideColor {
			get { return _PostOverrideColor; }
			set { _PostOverrideColor = value; }
		}

		/// <summary>
		/// True once any non-empty Guid has been assigned; ClearPost sets PostID back to
		/// Guid.Empty, which makes this false again.
		/// </summary>
		public bool HasPost {
			get { return PostID != default(Guid);}
		}

		
		public void ClearPost() {
			PostID = default(Guid);
		}

		public XElement Save() {
			XElement tempElem = new XElement("PostInformation",
				new XElement("Filename", Filename),
				new XElement("Position", Position.ToString(CultureInfo.InvariantCulture)),
				new XElement("PostID", PostID),
				new XElement("HeightOffset", HeightOffset),
				new XElement("PostOverrideColor", PostOverrideColor),
				new XElement("ActiveMount", ActiveMount.ToString()));
			return tempElem;
		}
		/// <summary>
		/// A child element that is missing leaves its property at its current value, so loading a
		/// partial element keeps the defaults or earlier values for the rest.
		/// </summary>
		public void Load(XElement element) {
			// A malformed value, such as a bad Guid, a non-integer HeightOffset or an unknown
			// ActiveMount name, ends the load at that element without raising an error, and
			// properties assigned before it keep their new values.
			try {
				if (element.Element("Filename") != null)
					Filename = element.Element("Filename").Value;

				if (element.Element("Position") != null)
					Position = Point.Parse(element.Element("Position").Value);

				if (element.Element("PostID") != null)
					PostID = new Guid(element.Element("PostID").Value);

				if (element.Element("HeightOffset") != null)
					HeightOffset = Convert.ToInt32(element.Element("HeightOffset").Value);

				if (element.Element("PostOverrideColor") != null)
					PostOverrideColor = element.Element("PostOverrideColor").Value;

				if (element.Element("ActiveMount") != null)
					ActiveMount = (ActiveMountEnum)Enum.Parse(typeof(ActiveMountEnum), element.Element("ActiveMount").Value.ToString());
				


			}
			catch (Exception) {
			}
		}
	}
}
