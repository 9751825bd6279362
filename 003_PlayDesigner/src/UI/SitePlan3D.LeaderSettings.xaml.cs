using HelixToolkit.Wpf;
using Microsoft.Win32;
using PlayDesigner;
using PlayDesigner.Data_Structures;
using PlayDesigner.UI;
using PlayDesigner.UI.FieldLogging;
using PlayDesigner.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using DataAccessLayer;
using Model_Data;
using System.Windows.Shapes;
using System.IO.Compression;
#if (NET_4_0 == false)

#endif
using System.Windows.Media.Media3D;
using MathHelper;
using System.Xml.Linq;
using System.Xml.Serialization;
using Path = System.Windows.Shapes.Path;


namespace PlayDesigner.UI
{
	/// <summary>
	/// Interaction logic for SitePlan3D.xaml
	/// </summary>
	public partial class SitePlan3D : Window, INotifyPropertyChanged
	{
		#region "Leader Arrow Settings"
		private void ModifyLeader()
		{
			try
			{ 
				if (Convert.ToDouble(LeaderArrowLength.Text) >= _Min_LeaderArrowLength && Convert.ToDouble(LeaderArrowLength.Text) <= _Max_LeaderArrowLength)
					_ArrowYOffset = Math.Round(Convert.ToDouble(LeaderArrowLength.Text), 2);
				else
					LeaderArrowLength.Text = _ArrowYOffset.ToString();
			}
			catch { LeaderArrowLength.Text = _ArrowYOffset.ToString(); }

			try
			{
				if (Convert.ToDouble(LeaderArrowWidth.Text) >= _Min_LeaderArrowWidth && Convert.ToDouble(LeaderArrowWidth.Text) <= _Max_LeaderArrowWidth)
					_ArrowXOffset = Math.Round(Convert.ToDouble(LeaderArrowWidth.Text), 2);
				else
					LeaderArrowWidth.Text = _ArrowXOffset.ToString();
			}
			catch { LeaderArrowWidth.Text = _ArrowXOffset.ToString(); }

			try
			{
				if (Convert.ToDouble(LeaderArrowThickness.Text) >= _Min_LeaderArrowThickness && Convert.ToDouble(LeaderArrowThickness.Text) <= _Max_LeaderArrowThickness)
					_LeaderArrowThickness = Math.Round(Convert.ToDouble(LeaderArrowThickness.Text), 2);
				else
					LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
			}
			catch { LeaderArrowThickness.Text = _LeaderArrowThickness.ToString(); }

			try
			{
				if (Convert.ToDouble(LeaderThickness.Text) >= _Min_LeaderThickness && Convert.ToDouble(LeaderThickness.Text) <= _Max_LeaderThickness)
					_LeaderThickness = Math.Round(Convert.ToDouble(LeaderThickness.Text), 2);
				else
					LeaderThickness.Text = _LeaderThickness.ToString();
			}
			catch { LeaderThickness.Text = _LeaderThickness.ToString(); }

		}

		void LeaderArrowLength_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return)
				{
					ModifyLeader();
					LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderArrowLength_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				ModifyLeader();
				LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		void LeaderArrowWidth_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return)
				{
					ModifyLeader();
					LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderArrowWidth_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				ModifyLeader();
				LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderArrowThickness_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return)
				{
					ModifyLeader();
					LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderArrowThickness_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				ModifyLeader();
				LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderThickness_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.Key == Key.Return)
				{
					ModifyLeader();
					LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		void LeaderThickness_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				ModifyLeader();
				LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnClearAllLeaders_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				int leaders = 0;

				foreach (var vis in SitePlan2D.Children)
				{
					if (vis is QuavivanTextBox)
					{
						QuavivanTextBox txtbox = vis as QuavivanTextBox;
						try
						{
							if (txtbox.Leader != new LeaderInformation() && txtbox.Leader != null && txtbox.Leader.Arrow != null)
								leaders++;
						}
						catch { leaders = 0; }						
					}
				}

				if(leaders > 0)
				{                        
					MessageBoxResult mesresult = MessageBox.Show("Are you sure you want to clear all leader arrows?", "Clear all Leader Arrows", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (mesresult == MessageBoxResult.Yes)
					{
						List<Path> RemovePaths = new List<Path>();

						foreach (var vis in SitePlan2D.Children)
						{
							if (vis is QuavivanTextBox)
							{
								QuavivanTextBox txtbox = vis as QuavivanTextBox;
								if (txtbox.Leader != new LeaderInformation() && txtbox.Leader != null && txtbox.Leader.Arrow != null)
								{
									foreach(var path in txtbox.Leader.Arrow)
										RemovePaths.Add(path);
									
									txtbox.Leader = new LeaderInformation();
								}
							}
						}

						foreach(var path in RemovePaths)
							SitePlan2D.Children.Remove(path);
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		
		private void btnResetLeaders_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				_ArrowYOffset = _Default_ArrowYOffset;
				LeaderArrowLength.Text = _ArrowYOffset.ToString();
				LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;

				_ArrowXOffset = _Default_ArrowXOffset;
				LeaderArrowWidth.Text = _ArrowXOffset.ToString();
				LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;

				_LeaderArrowThickness = _Default_LeaderArrowThickness;
				LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
				LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;

				_LeaderThickness = _Default_LeaderThickness;
				LeaderThickness.Text = _LeaderThickness.ToString();
				LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;

				ArrowheadLine1.X2 = 3.0;
				ArrowheadLine1.Y2 = 12.0;
				ArrowheadLine2.X2 = -3.0;
				ArrowheadLine2.Y2 = 12.0;

				ArrowheadLine1.StrokeThickness = 1.0;
				ArrowheadLine2.StrokeThickness = 1.0;
				ArrowLine.StrokeThickness = 0.7;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnSetLeaders_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				int leaders = 0;

				foreach (var vis in SitePlan2D.Children)
				{
					if (vis is QuavivanTextBox)
					{
						QuavivanTextBox txtbox = vis as QuavivanTextBox;
						try
						{
							if (txtbox.Leader != new LeaderInformation() && txtbox.Leader != null && txtbox.Leader.Arrow != null)
								leaders++;
						}
						catch { leaders = 0; }                        
					}
				}

				if (leaders > 0)
				{
					MessageBoxResult mesresult = MessageBox.Show("Are you sure you want to set all leader arrows?", "Set Leader Arrows to current Size", MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (mesresult == MessageBoxResult.Yes)
					{
						List<Path> RemovePaths = new List<Path>();
                        List<LeaderInformation> newLeaders = new List<LeaderInformation>();

						foreach (var vis in SitePlan2D.Children)
						{
							if (vis is QuavivanTextBox)
							{
								QuavivanTextBox txtbox = vis as QuavivanTextBox;

								if (txtbox.Leader != null)
								{
									if (txtbox.Leader != new LeaderInformation())
									{
										txtbox.Leader.ArrowYOffset = _ArrowYOffset;
										txtbox.Leader.ArrowXOffset = _ArrowXOffset;
										txtbox.Leader.ArrowThickness = _LeaderArrowThickness;
										txtbox.Leader.LeaderThickness = _LeaderThickness;


										foreach (var path in txtbox.Leader.Arrow)
											RemovePaths.Add(path);

                                        LeaderInformation li = new LeaderInformation();
										li.BasePoint = txtbox.Leader.BasePoint;
										li.ArrowPoint = txtbox.Leader.ArrowPoint;
										li.LeaderThickness = txtbox.Leader.LeaderThickness;
										li.ArrowThickness = txtbox.Leader.ArrowThickness;
										li.ArrowXOffset = txtbox.Leader.ArrowXOffset;
										li.ArrowYOffset = txtbox.Leader.ArrowYOffset;

										txtbox.Leader = li;
                                        newLeaders.Add(li);
									}
								}
							}
						}

						foreach (var path in RemovePaths)
							SitePlan2D.Children.Remove(path);

						foreach(var leader in newLeaders)
						{
							foreach (Path p in leader.Arrow)
							{
								p.SetValue(Grid.ZIndexProperty, 9002);
								SitePlan2D.Children.Add(p);
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnIncreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_ArrowYOffset + 0.1 <= _Max_LeaderArrowLength)
				{
					_ArrowYOffset = _ArrowYOffset + 0.1;
					ArrowheadLine1.Y2 = ArrowheadLine1.Y2 + 0.1;
					ArrowheadLine2.Y2 = ArrowheadLine2.Y2 + 0.1;

				}
				LeaderArrowLength.Text = _ArrowYOffset.ToString();
				LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnDecreaseLeaderArrowLength_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_ArrowYOffset - 0.1 >= _Min_LeaderArrowLength)
				{
					_ArrowYOffset = _ArrowYOffset - 0.1;
					ArrowheadLine1.Y2 = ArrowheadLine1.Y2 - 0.1;
					ArrowheadLine2.Y2 = ArrowheadLine2.Y2 - 0.1;

				}
				LeaderArrowLength.Text = _ArrowYOffset.ToString();
				LeaderArrowLength.ToolTip = "Current Leader Arrow Length: " + LeaderArrowLength.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}


		private void btnIncreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				
				if (_ArrowXOffset + 0.1 <= _Max_LeaderArrowWidth)
				{
					_ArrowXOffset = _ArrowXOffset + 0.1;
					ArrowheadLine1.X2 = ArrowheadLine1.X2 + 0.1;
					ArrowheadLine2.X2 = ArrowheadLine2.X2 - 0.1;
				}
				LeaderArrowWidth.Text = _ArrowXOffset.ToString();
				LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnDecreaseLeaderArrowWidth_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_ArrowXOffset - 0.1 >= _Min_LeaderArrowWidth )
				{
					_ArrowXOffset = _ArrowXOffset - 0.1;
					ArrowheadLine1.X2 = ArrowheadLine1.X2 - 0.1;
					ArrowheadLine2.X2 = ArrowheadLine2.X2 + 0.1;
				}
				LeaderArrowWidth.Text = _ArrowXOffset.ToString();
				LeaderArrowWidth.ToolTip = "Current Leader Arrow Width: " + LeaderArrowWidth.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		

		private void btnIncreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
		{
			try
			{

				if (_LeaderArrowThickness + 0.1 <= _Max_LeaderArrowThickness)
				{
					_LeaderArrowThickness = _LeaderArrowThickness + 0.1;
					ArrowheadLine1.StrokeThickness = ArrowheadLine1.StrokeThickness + 0.1;
					ArrowheadLine2.StrokeThickness = ArrowheadLine2.StrokeThickness + 0.1;
				}
				LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
				LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnDecreaseLeaderArrowThickness_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_LeaderArrowThickness - 0.1 >= _Min_LeaderArrowThickness)
				{
					_LeaderArrowThickness = _LeaderArrowThickness - 0.1;
					ArrowheadLine1.StrokeThickness = ArrowheadLine1.StrokeThickness - 0.1;
					ArrowheadLine2.StrokeThickness = ArrowheadLine2.StrokeThickness - 0.1;
				}
				LeaderArrowThickness.Text = _LeaderArrowThickness.ToString();
				LeaderArrowThickness.ToolTip = "Current Leader Arrow Thickness: " + LeaderArrowThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
		

		private void btnIncreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_LeaderThickness + 0.1 <= _Max_LeaderThickness)
				{
					_LeaderThickness = _LeaderThickness + 0.1;
					ArrowLine.StrokeThickness = ArrowLine.StrokeThickness + 0.1;
				}
				LeaderThickness.Text = _LeaderThickness.ToString();
				LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void btnDecreaseLeaderThickness_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (_LeaderThickness - 0.1 >= _Min_LeaderThickness)
				{
					_LeaderThickness = _LeaderThickness - 0.1;
					ArrowLine.StrokeThickness = ArrowLine.StrokeThickness - 0.1;
				}
				LeaderThickness.Text = _LeaderThickness.ToString();
				LeaderThickness.ToolTip = "Current Leader Thickness: " + LeaderThickness.Text;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
        #endregion

        #region Methods for Zone Comparison
        private void CalculateMergedZones(DesignTab dt, out List<UseZone> allZones, out Path mergedZone)
        {
            allZones = new List<UseZone>();
            mergedZone = new Path();
            try
            {
                if (ProjectProperties.Instance.ASTMUseZone)
                    allZones = dt.DesignPanel.GetSelectUseZones("ASTM", inExcludedSelectedGroup: false);
                else
                    allZones = dt.DesignPanel.GetSelectUseZones("CSA", inExcludedSelectedGroup: false);

                RectangleGeometry GeomTemp = new RectangleGeometry(new Rect(dt._quavivanViewport3D.Extents.Location.X, dt._quavivanViewport3D.Extents.Location.Z, dt._quavivanViewport3D.Extents.Size.X, dt._quavivanViewport3D.Extents.Size.Z));
                CombinedGeometry comGeom = new CombinedGeometry(GeometryCombineMode.Union, mergedZone.Data, GeomTemp);
                mergedZone.Data = comGeom;

                foreach (UseZone zone in allZones)
                {
                    Rect pathBoundingBox = zone.Path.Data.Bounds;
                    comGeom = new CombinedGeometry(GeometryCombineMode.Union, mergedZone.Data, zone.Path.Data);
                    mergedZone.Data = comGeom;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
		#endregion

	}
}
