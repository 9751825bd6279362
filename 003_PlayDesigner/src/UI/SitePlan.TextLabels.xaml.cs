using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesigner.Data_Structures;
using PlayDesigner.Utilities;
using Path = System.Windows.Shapes.Path;

namespace PlayDesigner.UI
{
    /// <summary>
    /// The structures' text labels on the site plan: one QuavivanTextBox per component that has a
    /// top-view text, kept in the structure's TextLabelsList and placed on the site canvas.
    /// </summary>
    public partial class SitePlan : Window, INotifyPropertyChanged
    {
        #region Text labels

        /// <summary>
        /// The label text of a component: its top-view text from the component data; a Disc
        /// Climber carries its design height in inches first (48" Disc Climber), the rule the
        /// Verify and Restore TopViewText commands check against. Empty when there is none.
        /// </summary>
        private static string GetTopViewText(Component2D component)
        {
            if (component.FileName == null || !ComponentDataDictionary.Instance.ContainsKey(component.FileName))
                return string.Empty;

            string plannedText = ComponentDataDictionary.Instance[component.FileName].TopViewText ?? string.Empty;
            if (plannedText == "Disc Climber")
                return string.Format("{0} {1}", component.DesignHeight + "\"", plannedText);
            return plannedText;
        }

        /// <summary>
        /// A label for the component, centred on it, with its menu and the site plan's text size.
        /// </summary>
        private QuavivanTextBox CreateComponentLabel(Component2D component, string text)
        {
            QuavivanTextBox tb = new QuavivanTextBox();
            tb.FontFamily = new FontFamily(PlayDesignerUserExt.DefaultOutputFont);
            tb.FontSize = TxtFontSize;
            tb.BorderThickness = new Thickness(0.5);
            tb.BorderBrush = Brushes.Transparent;
            tb.TextWrapping = TextWrapping.Wrap;
            tb.TextAlignment = TextAlignment.Center;
            tb.Background = Brushes.Transparent;
            tb.SetValue(Panel.ZIndexProperty, 9999);
            tb.StandardText = text;
            tb.StandardTextBackup = text;
            tb.DependentComponent = component.ID;
            tb.Deck = component.Family == "Decks";
            tb.DisplayBubble = false;

            (double width, double height) = Utilities.Utilities.CalculateTextBoxSize(text, tb.FontFamily.ToString(), tb.FontSize, 0, 0, ActiveDisp.DPI);
            tb.Width = width;
            tb.Height = height;

            Point center = GetComponentCenter(component);
            tb.OriginalBasePoint = new Point(center.X - width / 2, center.Y - height / 2);
            tb.SetValue(Canvas.LeftProperty, tb.OriginalBasePoint.X);
            tb.SetValue(Canvas.TopProperty, tb.OriginalBasePoint.Y);

            tb.LostFocus += tb_LostFocus;
            tb.ContextMenu = new ContextMenu();
            CreateQuavivanContextMenu(tb);
            return tb;
        }

        /// <summary>
        /// Centre of what the component draws, in site canvas coordinates.
        /// </summary>
        private Point GetComponentCenter(Component2D component)
        {
            Rect bounds = GetComponentBounds(component);
            return bounds.IsEmpty ? component.TranslatePoint(component.InsertionPoint, SitePlan2D) : new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }

        /// <summary>
        /// The box around what the component draws, in site canvas coordinates (empty when it
        /// draws nothing or is not on the site canvas).
        /// </summary>
        private Rect GetComponentBounds(Component2D component)
        {
            try
            {
                Rect local = VisualTreeHelper.GetDescendantBounds(component);
                if (local.IsEmpty)
                    return Rect.Empty;
                return component.TransformToAncestor(SitePlan2D).TransformBounds(local);
            }
            catch
            {
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Makes the structure's labels anew: one per component with a top-view text. The labels
        /// are kept in its TextLabelsList; AddQuavivanTextBox places them.
        /// </summary>
        private void CreateTextLabelsForSite3DStructure(Site3DStructure site3DStructure)
        {
            if (site3DStructure == null)
                return;

            site3DStructure.TextLabelsList.Clear();
            UpdateTextLabelsForSite3DStructure(site3DStructure);
        }

        /// <summary>
        /// Adds labels for the structure's components that have none yet; existing labels stay.
        /// </summary>
        private void UpdateTextLabelsForSite3DStructure(Site3DStructure site3DStructure)
        {
            if (site3DStructure == null || site3DStructure.Structure2DComponents == null)
                return;

            foreach (Component2D component in site3DStructure.Structure2DComponents)
            {
                string text = GetTopViewText(component);
                if (text == string.Empty || site3DStructure.TextLabelsList.Any(ptb => ptb.DependentComponent == component.ID))
                    continue;

                site3DStructure.TextLabelsList.Add(CreateComponentLabel(component, text));
            }
        }

        /// <summary>
        /// True when the label, or another label of the list for the same component, is already
        /// on the site canvas.
        /// </summary>
        private bool ExistsPTB(QuavivanTextBox ptb, List<QuavivanTextBox> textLabels)
        {
            if (SitePlan2D.Children.Contains(ptb))
                return true;

            return textLabels.Any(other => other != ptb && other.DependentComponent == ptb.DependentComponent && SitePlan2D.Children.Contains(other));
        }

        /// <summary>
        /// Places a label on the panel (once).
        /// </summary>
        private void AddQuavivanTextBox(QuavivanTextBox ptb, PanelControl2D designPanel)
        {
            if (ptb.Parent == null)
                designPanel.Children.Add(ptb);
        }

        /// <summary>
        /// A copy of the label moved by the offset, tied to the same component.
        /// </summary>
        private QuavivanTextBox CopyQuavivanTextBox(QuavivanTextBox ptb, double offsetX, double offsetY)
        {
            QuavivanTextBox copy = new QuavivanTextBox();
            copy.FontSize = ptb.FontSize;
            copy.FontFamily = ptb.FontFamily;
            copy.BorderThickness = ptb.BorderThickness;
            copy.BorderBrush = ptb.BorderBrush;
            copy.TextWrapping = ptb.TextWrapping;
            copy.TextAlignment = ptb.TextAlignment;
            copy.VerticalContentAlignment = ptb.VerticalContentAlignment;
            copy.Background = ptb.Background;
            copy.SetValue(Panel.ZIndexProperty, Panel.GetZIndex(ptb));
            copy.StandardText = ptb.StandardText;
            copy.StandardTextBackup = ptb.StandardTextBackup;
            copy.Text = ptb.Text;
            copy.DependentComponent = ptb.DependentComponent;
            copy.Deck = ptb.Deck;
            copy.Width = ptb.Width;
            copy.Height = ptb.Height;

            double left = Canvas.GetLeft(ptb);
            double top = Canvas.GetTop(ptb);
            copy.OriginalBasePoint = new Point((double.IsNaN(left) ? 0 : left) + offsetX, (double.IsNaN(top) ? 0 : top) + offsetY);
            copy.SetValue(Canvas.LeftProperty, copy.OriginalBasePoint.X);
            copy.SetValue(Canvas.TopProperty, copy.OriginalBasePoint.Y);

            copy.LostFocus += tb_LostFocus;
            copy.ContextMenu = new ContextMenu();
            CreateQuavivanContextMenu(copy);
            return copy;
        }

        private void ShowText()
        {
            foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>().ToList())
                ptb.SetVisiblility(Visibility.Visible);
        }

        private void HideText()
        {
            foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>().ToList())
                ptb.SetVisiblility(Visibility.Hidden);
        }

        /// <summary>
        /// Makes every label on the site canvas the selection.
        /// </summary>
        private void SelectAllQuavivanTextBoxes()
        {
            _SelectedItems.Clear();
            _SelectedItems.AddRange(SitePlan2D.Children.OfType<QuavivanTextBox>());
        }

        private void RemoveQuavivanTextBox(QuavivanTextBox ptb)
        {
            if (ptb.Leader != null && ptb.Leader.Arrow != null)
            {
                foreach (Path path in ptb.Leader.Arrow)
                    SitePlan2D.Children.Remove(path);
            }
            SitePlan2D.Children.Remove(ptb);
        }

        /// <summary>
        /// Removes the given structures' labels (with their leaders) from the site canvas and
        /// empties their label lists.
        /// </summary>
        private void DeleteQuavivanTextLabelsForSelected(List<Site3DStructure> structures)
        {
            foreach (Site3DStructure site3DStructure in structures.Where(s => s != null))
            {
                List<Guid> componentIDs = (site3DStructure.Structure2DComponents ?? new List<Component2D>()).Select(c => c.ID).ToList();
                foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>()
                    .Where(ptb => site3DStructure.TextLabelsList.Contains(ptb) || componentIDs.Contains(ptb.DependentComponent)).ToList())
                {
                    RemoveQuavivanTextBox(ptb);
                }
                site3DStructure.TextLabelsList.Clear();
            }
        }

        /// <summary>
        /// Removes every structure label from the site canvas.
        /// </summary>
        private void DeleteAllQuavivanTextLabels()
        {
            foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>().ToList())
                RemoveQuavivanTextBox(ptb);

            foreach (Site3DStructure site3DStructure in StructureDictionary.Values.Where(s => s != null))
                site3DStructure.TextLabelsList.Clear();
        }

        /// <summary>
        /// Removes the free text boxes (notes, above/below texts) from the site canvas; the
        /// structure labels stay.
        /// </summary>
        private void DeleteAllTextLabels()
        {
            foreach (TextBox tb in SitePlan2D.Children.OfType<TextBox>().Where(tb => !(tb is QuavivanTextBox)).ToList())
                SitePlan2D.Children.Remove(tb);
        }

        /// <summary>
        /// Labels every structure on the site: with replaceExisting its labels are made anew,
        /// otherwise only the missing ones are added; with showText they are shown.
        /// </summary>
        private void TextAllStructures(bool replaceExisting, bool showText)
        {
            foreach (Site3DStructure site3DStructure in StructureDictionary.Values.Where(s => s != null).ToList())
            {
                if (replaceExisting)
                {
                    DeleteQuavivanTextLabelsForSelected(new List<Site3DStructure> { site3DStructure });
                    CreateTextLabelsForSite3DStructure(site3DStructure);
                }
                else
                {
                    UpdateTextLabelsForSite3DStructure(site3DStructure);
                }

                foreach (QuavivanTextBox ptb in site3DStructure.TextLabelsList)
                {
                    if (!ExistsPTB(ptb, site3DStructure.TextLabelsList)) AddQuavivanTextBox(ptb, SitePlan2D);
                }
            }

            if (showText)
                ShowText();
        }

        #endregion

        #region Label positions

        private void MoveLabel(QuavivanTextBox ptb, double left, double top)
        {
            ptb.MoveTo(left, top);
            ptb.OriginalBasePoint = new Point(left, top);
        }

        /// <summary>
        /// Centres the label on the middle of the component's mate points, or on the middle of the
        /// component when it has none.
        /// </summary>
        private void PositionTextToMateCenter(Component2D component, QuavivanTextBox ptb)
        {
            List<Point> points = component.MatePoints
                .Select(mp => GetRelativeMatePoint(SitePlan2D, component, mp.Point))
                .Where(p => !(p.X == -1 && p.Y == -1))
                .ToList();
            Point center = points.Count > 0 ? new Point(points.Average(p => p.X), points.Average(p => p.Y)) : GetComponentCenter(component);
            MoveLabel(ptb, center.X - ptb.Width / 2, center.Y - ptb.Height / 2);
        }

        /// <summary>
        /// Puts the label just outside the component: to the right of it for the component marked
        /// "RIGHT" (the furthest roof), centred below it otherwise. showBounds also draws the
        /// outline bounds (Dev).
        /// </summary>
        private void PositionTextOutsideComponent(Component2D component, QuavivanTextBox ptb, bool showBounds)
        {
            Rect bounds = GetComponentBounds(component);
            if (bounds.IsEmpty)
            {
                PositionTextToMateCenter(component, ptb);
                return;
            }

            if (component.ExportDescription == "RIGHT")
                MoveLabel(ptb, bounds.Right, bounds.Top + bounds.Height / 2 - ptb.Height / 2);
            else
                MoveLabel(ptb, bounds.X + bounds.Width / 2 - ptb.Width / 2, bounds.Bottom);

            if (showBounds)
            {
                Path outlinePath = GetBoundingPathFromComponent2D(component, "OUTLINE");
                Rect localBounds = VisualTreeHelper.GetDescendantBounds(outlinePath);
                System.Windows.Shapes.Rectangle b = DrawRectangleInComp2D(localBounds.Width, localBounds.Height, Brushes.MediumTurquoise, component);
                Canvas.SetLeft(b, localBounds.Left);
                Canvas.SetTop(b, localBounds.Top);
                (component.Content as Canvas)?.Children.Add(b);
            }
        }

        /// <summary>
        /// The component a label belongs to, among the components on the site canvas.
        /// </summary>
        private Component2D GetLabelComponent(QuavivanTextBox ptb)
        {
            if (ptb.DependentComponent == Guid.Empty)
                return null;

            return GetAllOutputCanvas(SitePlan2D).Select(c => c.Parent as Component2D)
                .FirstOrDefault(component => component != null && component.ID == ptb.DependentComponent);
        }

        /// <summary>
        /// Centres the label on its component, Decks and Fillers included.
        /// </summary>
        private void PositionTextToComponentCenter(QuavivanTextBox ptb)
        {
            Component2D component = GetLabelComponent(ptb);
            if (component != null)
                PositionTextToMateCenter(component, ptb);
        }

        private void PositionTextToComponentCenter()
        {
            UnselectAllObjects(SitePlan2D);
            PurgeAllDevObjects(SitePlan2D, true, true);
            foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>().ToList())
                PositionTextToComponentCenter(ptb);
        }

        /// <summary>
        /// Puts the label at its component's mate centre; Fillers are passed over, as the output
        /// tab does.
        /// </summary>
        private void PositionTextToMatePointLocation(QuavivanTextBox ptb)
        {
            Component2D component = GetLabelComponent(ptb);
            if (component != null && component.Family != "Fillers")
                PositionTextToMateCenter(component, ptb);
        }

        private void PositionTextToMatePointLocations()
        {
            UnselectAllObjects(SitePlan2D);
            PurgeAllDevObjects(SitePlan2D, true, true);
            foreach (QuavivanTextBox ptb in SitePlan2D.Children.OfType<QuavivanTextBox>().ToList())
                PositionTextToMatePointLocation(ptb);
        }

        #endregion

        #region Origin point

        /// <summary>
        /// Marks the user's origin point on the structure's canvas with a cross (TEMP, removed
        /// with the other markings).
        /// </summary>
        private void CreateOriginPoint(Component2D structure2D)
        {
            if (UserOriginFootingPoint != null && structure2D.Content is Canvas canvas)
                CreateCrossInCanvas(UserOriginFootingPoint.Point, canvas, Brushes.Green, "TEMP");
        }

        #endregion
    }
}
