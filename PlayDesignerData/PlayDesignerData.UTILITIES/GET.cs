using System;
using System.IO;
using System.Xml.Linq;

namespace PlayDesignerData.UTILITIES
{
	/// <summary>
	/// Values read out of library file names and support XML files.
	/// </summary>
	public class GET
	{
		public static int GetPostHeightfromFilename(string filename, bool RVPost)
		{
			string[] names = filename.Split('-');
			if (RVPost)
				return (int.Parse(names[4]) + 42);
			else
				return (int.Parse(names[4]));
		}

        public static int GetPostHeightfromFilename(string filename)
        {
            string[] names = filename.Split('-');
            return (int.Parse(names[4]));
        }

		public static string GetXMLVersion(string fileName)
		{
			XDocument xDoc;
			string version = string.Empty;
			if (File.Exists(fileName))
			{
				try
				{
					xDoc = XDocument.Load(fileName);
					if (xDoc != null && xDoc.Root.Element("Library") != null)
					{
						version = xDoc.Root.Element("Library").FirstAttribute.Value;
					}
					else if (xDoc != null)
					{
						version = xDoc.Root.FirstAttribute.Value;
					}
					else
					{
						version = "ERROR";
					}
				}
				catch
				{
					version = "ERROR";
				}

			}
			else
			{
				version = "ERROR";
			}
			return version;
		}

		/// <summary>
		/// Today's date as a short date. "server" asks the SQL server for its date, so every
		/// machine stamps the same day; when the server cannot be reached this machine's date is
		/// used. Any other source is this machine's date.
		/// </summary>
		public static string CurrentDate(string source)
		{
			DateTime today = DateTime.Today;
			if (source == "server")
			{
				DateTime serverDate;
				string serverText = SQLAccess.SQL.GetServerDate();
				if (serverText != null && DateTime.TryParse(serverText, out serverDate))
					today = serverDate.Date;
			}
			return today.ToShortDateString();
		}
	}
}
