using System;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Threading.Tasks;
using PlayDesigner.Utilities;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using System.Reflection;
using System.IO;
using System.Printing;
using System.Windows.Automation;
using System.Data.SqlClient;

namespace PlayDesigner.UI
{
	public partial class DesignTab : TabItem, System.ComponentModel.INotifyPropertyChanged
	{
		// >---------- Public Methods of DesignTab ----------< //

		/// <summary>
		/// Public flags <c>Obsolete</c> <c>Revised</c> components
		/// </summary>
		/// <param name="clearSelected">if set to <c>true</c> [clear selected].</param>
		public void SelectObsoleteComponents(bool clearSelected)
		{
			DesignPanel.SelectObsoleteEvents(clearSelected);
		}
		/// <summary>
		/// Public flags <c>Obsolete</c> <c>Revised</c> components
		/// </summary>
		/// <param name="clearSelected">if set to <c>true</c> [clear selected].</param>
		public void SelectRevisedComponents(bool clearSelected)
		{
			DesignPanel.SelectRevisedEvents(clearSelected);
		}

		/// <summary>
		/// Hide components not in layer
		/// </summary>
		/// <param name="layer">int</param>
		public void HideComponentsNotInLayer(int layer)
		{
			var components = from child in DesignPanel.Children.Cast<UIElement>() where child is Component2D && ((child as Component2D).Layer != layer) select child as Component2D;

			foreach (var component in components)
			{
				component.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Un-hide all components
		/// </summary>
		public void UnHideAllComponents()
		{
			// Get only the components that are hidden
			var components = from child in DesignPanel.Children.Cast<UIElement>() where child is Component2D && (child as Component2D).Visibility == Visibility.Hidden select child as Component2D;

			foreach (var component in components)
			{
				component.Visibility = Visibility.Visible;
			}

			// Need to do this because if we hide KCDs individually (in Tree) and then the "View All Tab", they all show up
			foreach(var child in DesignPanel.Children)
			{
				if (child is Component2D)
				{
					Component2D comp = child as Component2D;
					comp.Opacity = 1;
				}
			}

			// When pressing the HIDE key, we 'Push' this tab in the stack so we end back on it when
			// pressing the HIDE key again, therefore we need to remove it when 'UnHiding'
			if (_MainWindow.HideEnabledTabs.ContainsKey(KCD_Data.HeaderName))
				_MainWindow.HideEnabledTabs.Remove(KCD_Data.HeaderName);
		}

		/// <summary>
		/// Determine if Component given on input has been 
		/// made obsolete
		/// </summary>
		/// <param name="filename">string</param>
		/// <returns>bool</returns>
		public bool IsComponentObsoleteFromFilename(string filename)
		{
			bool retVal = false;

			// Get all obsolete components, ordered by family
			var components = ComponentDataDictionary.Instance.Where(component => component.Value.Obsolete.ToString().ToUpper() == "YES").OrderBy(component => component.Value.Family).Select(component => component.Value);

			// Iterate components, check if Filename matches, if so, and its obsolete, return true
            foreach (var component in components.Distinct())
            {
                if (component.FileName == filename && component.Obsolete.ToUpper() == "YES")
                {
					retVal = true;
					break;
                }
            }
			
			// Return bool
			return retVal;
		}

		public void RefreshComponentLibrary()
		{
			PopulateLibraryTreeViewFamilyNames(false);
			PopulateLibraryTreeViewFamilyNames(true);

			// Clear out bad component list (RequiredImageFiles<string)
			_MainWindow.RequiredImageFiles.Clear();

			// Get the Colscheme from the xml file (In case it changed since we last opened the file they are trying to restore)
			if (File.Exists(_SupportPath + "ColorData.xml"))
			{
				_MainWindow.GetOpacitySettingsFromColorDataXML(_SupportPath + "ColorData.xml");
			}

			// Built in plus Custom color schemes
			if (File.Exists(_SupportPath + "CustomColorSchemes.xml"))
			{
				_MainWindow.ReadCustomColorSchemesFromXML(_SupportPath + "CustomColorSchemes.xml");
			}

			// Refresh KCD
			DesignTabFunctions.RefreshStructure(this, false, true);
		}

        public List<string> GetLoadedFamilies()
        {

            List<string> retVal = new List<string>();
            foreach (UIElement item in DesignPanel.Children)
            {
                if (item is Component2D)
                {
                    Component2D c2d = item as Component2D;

                    string family = c2d.Family;
                    if (!retVal.Contains(family)) retVal.Add(family);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Scrolls the ScrollViewer to a specified point, keeping
		/// the point centered relative to the passed in mouse position
        /// </summary>
        /// <param name="centerPoint">Point</param>
        /// <param name="CurrentMousePosition">Point</param>
        public void ScrollToPanelPositionCentered(Point centerPoint, Point CurrentMousePosition)
        {
            Scroller.ScrollToHorizontalOffset((centerPoint.X * CurrentZoomFactor) - CurrentMousePosition.X);
            Scroller.ScrollToVerticalOffset((centerPoint.Y * CurrentZoomFactor) - CurrentMousePosition.Y);
        }

		/// <summary>
		/// Scrolls the ScrollViewer to a specified point
		/// </summary>
		/// <param name="centerPoint">Point</param>
		public void ScrollToPanelPositionCentered(Point centerPoint)
		{
				Scroller.ScrollToHorizontalOffset((centerPoint.X * CurrentZoomFactor) - (Scroller.ViewportWidth / 2));
				Scroller.ScrollToVerticalOffset((centerPoint.Y * CurrentZoomFactor) - (Scroller.ViewportHeight / 2));
		}

        private void CheckScaleText()
        {
            if (this.ScaleGridEnglish.Width < 119)
            {
                this.EnglishScaleText1.Visibility = Visibility.Collapsed;
                this.EnglishScaleText2.Visibility = Visibility.Collapsed;
                this.EnglishScaleText3.Visibility = Visibility.Collapsed;
            }
            else if (this.ScaleGridEnglish.Width >= 119)
            {
                this.EnglishScaleText1.Visibility = Visibility.Visible;
                this.EnglishScaleText2.Visibility = Visibility.Visible;
                this.EnglishScaleText3.Visibility = Visibility.Visible;
            }

            if (this.ScaleGridMetric.Width < 117)
            {
                this.MetricScaleText1.Visibility = Visibility.Collapsed;
                this.MetricScaleText2.Visibility = Visibility.Collapsed;
                this.MetricScaleText3.Visibility = Visibility.Collapsed;
                this.MetricScaleText4.Visibility = Visibility.Collapsed;
            }
            else if (this.ScaleGridMetric.Width >= 117)
            {
                this.MetricScaleText1.Visibility = Visibility.Visible;
                this.MetricScaleText2.Visibility = Visibility.Visible;
                this.MetricScaleText3.Visibility = Visibility.Visible;
                this.MetricScaleText4.Visibility = Visibility.Visible;
            }
        }

		/// <summary>
		/// Zooms the specified factor.
		/// </summary>
		/// <param name="factor">The factor.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
		public void Zoom(double factor, System.Windows.Input.MouseEventArgs e)
		{

			if (Scroller != null)
			{
				double nx = e.GetPosition(this.MainWindow).X - 299;
				double ny = e.GetPosition(this.MainWindow).Y - 93;

				nx = Math.Round(nx, 0);
				ny = Math.Round(ny, 0);

				var newLoc = new Point(nx, ny);
				var oldLoc = Scroller.TranslatePoint(newLoc, DesignPanel);
				var matrix = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

				// Clamp to the maximum zoom factor
				if (CurrentZoomFactor * factor > MaxZoomFactor)
				{
					// Make it ignore the factor and only zoom the max it can, i.e. Anchor it to the max zoom factor
					factor = MaxZoomFactor / CurrentZoomFactor;
				}

				// Clamp to the minimum zoom factor
				if (CurrentZoomFactor * factor < MinZoomFactor)
				{
					// Make it ignore the factor and only zoom the min it can, i.e. Anchor it to the min zoom factor
					factor = MinZoomFactor / CurrentZoomFactor;
				}

				// >---------- Scale Line Width ----------< //
				this.ScaleGridEnglish.Width = this.ScaleGridEnglish.Width * factor;
				this.ScaleGridMetric.Width = this.ScaleGridMetric.Width * factor;

				// Checks the scale text to see if the text should be collapsed or visible
				CheckScaleText();

				// The transformation matrix
				Matrix mat = matrix;
				mat.Scale(factor, factor);
				((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(mat);
				CurrentZoomFactor *= factor;

				ScrollToPanelPositionCentered(oldLoc, newLoc);

				this.UpdateLayout();

				return;
			}
        }

        /// <summary>
        /// Zooms the specified factor.
        /// </summary>
        /// <param name="factor">The factor.</param>
        public void Zoom(double factor)
        {
			if (Scroller != null)
			{
				var zoompoint = Scroller.TranslatePoint(new Point(Scroller.ViewportWidth / 2, Scroller.ViewportHeight / 2), DesignPanel);
				var matrix = ((FrameworkElement)Scroller.Content).LayoutTransform.Value;

				// Clamp to the maximum zoom factor
				if (CurrentZoomFactor * factor > MaxZoomFactor)
				{
					// Make it ignore the factor and only zoom the max it can, i.e. Anchor it to the max zoom factor
					factor = MaxZoomFactor / CurrentZoomFactor;
				}

				// Clamp to the minimum zoom factor
				if (CurrentZoomFactor * factor < MinZoomFactor)
				{
					// Make it ignore the factor and only zoom the min it can, i.e. Anchor it to the min zoom factor
					factor = MinZoomFactor / CurrentZoomFactor;
				}

				// >---------- Scale Line Width ----------< //
				this.ScaleGridEnglish.Width = this.ScaleGridEnglish.Width * factor;
				this.ScaleGridMetric.Width = this.ScaleGridMetric.Width * factor;

				// Checks the scale text to see if the text should be collapsed or visible
				CheckScaleText();

				// The transformation matrix
				Matrix mat = matrix;
				mat.Scale(factor, factor);
				((FrameworkElement)Scroller.Content).LayoutTransform = new MatrixTransform(mat);

				CurrentZoomFactor *= factor;

				ScrollToPanelPositionCentered(zoompoint);

				this.UpdateLayout();

				return;
			}
		}

		/// <summary>
		/// Zooms the window.
		/// </summary>
		/// <param name="upperLeft">The upper left.</param>
		/// <param name="lowerRight">The lower right.</param>
		public void ZoomWindow(Point upperLeft, Point lowerRight)
        {
            double width = lowerRight.X - upperLeft.X;
            double height = lowerRight.Y - upperLeft.Y;

            double wZoomFactor = 1;
            double hZoomFactor = 1;
            for(double i = this.CurrentZoomFactor; (width*i*this.ZoomFactor < Scroller.ViewportWidth); i *= this.ZoomFactor)
                wZoomFactor *= this.ZoomFactor;
            for (double i = this.CurrentZoomFactor; (height * i * this.ZoomFactor < Scroller.ViewportHeight); i *= this.ZoomFactor)
                hZoomFactor *= this.ZoomFactor;

            this.Zoom(Math.Min(wZoomFactor, hZoomFactor));

			ScrollToPanelPositionCentered(new Point(upperLeft.X + (width / 2), upperLeft.Y + (height / 2)));
		}

		/// <summary>
		/// Zooms the extents.
		/// </summary>
        public string ZoomExtents(bool zoom)
        {
            string retVal;
            if (DesignPanel.Children.Count == 0)
            {
                retVal = string.Empty;
            }
            else
            {
                double minx = double.MaxValue;
                double miny = double.MaxValue;
                double maxx = 0;
                double maxy = 0;

                foreach (UIElement child in DesignPanel.Children)
                {
                    Component2D c = child as Component2D;
                    if (c != null)
                    {
                        List<Vector> vector = new List<Vector>();
                        Matrix mtrx = Matrix.Identity;
                        mtrx.Rotate(-c.Rotation);

                        vector.Add(new Vector(-c.InsertionPoint.X, -c.InsertionPoint.Y));
                        vector.Add(new Vector(c.ActualWidth - c.InsertionPoint.X, -c.InsertionPoint.Y));
                        vector.Add(new Vector(c.ActualWidth - c.InsertionPoint.X, c.ActualHeight - c.InsertionPoint.Y));
                        vector.Add(new Vector(-c.InsertionPoint.X, c.ActualHeight - c.InsertionPoint.Y));
                        vector = vector.Select(v => mtrx.Transform(v)).ToList();

                        Point topLeft = new Point(vector.Min(v => v.X), vector.Min(v => v.Y));
                        var width = vector.Max(v => v.X) - vector.Min(v => v.X);
                        var height = vector.Max(v => v.Y) - vector.Min(v => v.Y);
                        Vector underlyingShift = new Vector(topLeft.X, topLeft.Y);

                        if (c.Position.Y + underlyingShift.Y < miny)
                        {
                            miny = c.Position.Y + underlyingShift.Y;
                        }
                        if (c.Position.Y + underlyingShift.Y + height > maxy)
                        {
                            maxy = c.Position.Y + underlyingShift.Y + height;
                        }
                        if (c.Position.X + underlyingShift.X < minx)
                        {
                            minx = c.Position.X + underlyingShift.X;
                        }
                        if (c.Position.X + underlyingShift.X + width > maxx)
                        {
                            maxx = c.Position.X + underlyingShift.X + width;
                        }
                    }
                }

                if (zoom)
                {
                    this.Zoom(this.MinZoomFactor);
                    if (_Debug) Console.WriteLine("Minimum Zoom Factor: " + this.MinZoomFactor.ToString());
                    this.ZoomWindow(new Point(minx, miny), new Point(maxx, maxy));
                    if (_Debug) Console.WriteLine("Zoom Window: X1: " + minx.ToString() + " Y1: " + miny.ToString() + " X2: " + maxx.ToString() + " Y2: " + maxy.ToString());
                }

                // Used in ViewPort calculations...
                retVal = $"{minx}|{miny}|{maxx}|{maxy}";
            }

            return retVal;
        }

        public string ConvertOldPost(string oldpost)
        {
            string[] parts = oldpost.Split('-');

            int labelId = int.Parse(parts[1]) - 1000;
            string labelY = ((labelId * 12) - 41).ToString("000");
            string labelX = (labelId * 12).ToString("000");
            string retVal = parts[0] + "-" + parts[1] + "-" + parts[2] + "-0-" + labelY + "-" + labelX;

            return retVal;
        }

        /// <summary>
        /// Downloads the model.
        /// </summary>
        /// <param name="mw">The mw.</param>
        /// <param name="swingseat2D">The swingseat2 d.</param>
        /// <param name="FilePath">The file path.</param>
        /// <param name="sFN">The s fn.</param>
        /// <param name="familyname">The familyname.</param>
        /// <param name="ShowLoader">if set to <c>true</c> [show loader].</param>
        private static async Task<(Point, List<string>, Dictionary<string, string>)> DownloadModel(MainWindow mw, Component2D swingseat2D, string FilePath, string sFN, string familyname, bool ShowLoader, List<string> missingFilesList, Dictionary<string, string> badRevisions)
        {
            List<string> MissingFilesList = missingFilesList;
            Dictionary<string, string> BadRevisions = badRevisions;
            Point RetPoint = new Point();

            try
            {
                // Need to download this file if "Local Only" user...
                if (PDU.Instance.UserType.ToUpper() == "REP" && PDU.Instance.UserLibrary.ToUpper() == "LOCAL")
                {
                    // Delete it if its already there
                    try
                    {
                        File.Delete(FilePath + sFN + ".jpg");
                    }
                    catch
                    {
                        // It was locked...
                    }

                    File.Delete(FilePath + sFN + ".xaml");
                    File.Delete(FilePath + sFN + "-3D.xaml");

                    // Get the filenames and path to download...
                    string Seat1RemotePath = "/" + familyname + "/" + sFN + "/";
                    string LocalPath = mw.LibraryPath;
                    string Seat1destinationpath = LocalPath + familyname + "\\" + sFN + "\\";
                    string Seat1destination = Seat1destinationpath + sFN + ".xaml";
                    string Seat1xaml2dfileName = sFN + ".xaml";
                    string Seat1xaml3dfileName = sFN + "-3D.xaml";
                    string Seat1jpgfileName = sFN + ".jpg";



                    if (!System.IO.Directory.Exists(LocalPath)) System.IO.Directory.CreateDirectory(LocalPath);
                    if (!System.IO.Directory.Exists(LocalPath + familyname)) System.IO.Directory.CreateDirectory(LocalPath + familyname);
                    if (!System.IO.Directory.Exists(LocalPath + familyname + "\\" + sFN)) System.IO.Directory.CreateDirectory(LocalPath + familyname + "\\" + sFN);


                    if (ShowLoader)
                        mw.WriteToMainWindow($"Downloading> {sFN}.xaml", System.Windows.Media.Brushes.Transparent);
                    await DesignTabFunctions.DownloadLibraryComponent(mw, Seat1xaml2dfileName, Seat1RemotePath, Seat1destinationpath, PlayDesignerUserExt.ServerType);
                    if (ShowLoader)
                        mw.WriteToMainWindow($"Downloading> {sFN}-3D.xaml", System.Windows.Media.Brushes.Transparent);
                    await DesignTabFunctions.DownloadLibraryComponent(mw, Seat1xaml3dfileName, Seat1RemotePath, Seat1destinationpath, PlayDesignerUserExt.ServerType);
                    // Download the picture, except for posts...
                    if (!familyname.ToUpper().Contains("POSTS"))
                    {
                        if (ShowLoader)
                            mw.WriteToMainWindow($"Downloading> {sFN}.jpg", System.Windows.Media.Brushes.Transparent);
                        await DesignTabFunctions.DownloadLibraryComponent(mw, Seat1jpgfileName, Seat1RemotePath, Seat1destinationpath, PlayDesignerUserExt.ServerType);
                    }


                    if (File.Exists(FilePath + sFN + ".xaml") && File.Exists(FilePath + sFN + "-3D.xaml"))
                    {
                        swingseat2D = PlayDesigner.Utilities.Utilities.LoadComponent2D(sFN, mw.LibraryPath);

                        // Needed if the file was not present before, and we downloaded it
                        RetPoint = swingseat2D.InsertionPoint;
                    }
                    else
                    {
                        // Missing KCD components on import...
                        if (!MissingFilesList.Contains(sFN))
                        {
                            MissingFilesList.Add(sFN);

                            Console.WriteLine($"Family Name: {familyname}, Filename: {sFN}");
                        }
                    }
                }
                else
                {
                    // The local file is a bad revision...
                    if (!MissingFilesList.Contains(sFN))
                    {
                        MissingFilesList.Add(sFN);
                        BadRevisions.Add(sFN, $"{sFN}\n   ComponentData Rev: {swingseat2D.Revision}, KCD Saved Rev: {ComponentDataDictionary.Instance[sFN].Revision}");

                        Console.WriteLine($"Missing File - Family Name: {familyname}, Filename: {sFN}");
                        Console.WriteLine($"   ComponentData Revision: {swingseat2D.Revision}, KCD Revision: {ComponentDataDictionary.Instance[sFN].Revision}");
                    }
                }
            }
            catch
            {
                // Missing KCD components on import...
                if (!MissingFilesList.Contains(sFN))
                {
                    MissingFilesList.Add(sFN);
                    BadRevisions.Add(sFN, $"{sFN}\n   ComponentData Rev: {swingseat2D.Revision}, KCD Saved Rev: {ComponentDataDictionary.Instance[sFN].Revision}");

                    Console.WriteLine($"(Catch) Missing File - Family Name: {familyname}, Filename: {sFN}");
                    Console.WriteLine($"   ComponentData Revision: {swingseat2D.Revision}, KCD Revision: {ComponentDataDictionary.Instance[sFN].Revision}");
                }
            }

            return (RetPoint, MissingFilesList, BadRevisions);
        }
    }
}
