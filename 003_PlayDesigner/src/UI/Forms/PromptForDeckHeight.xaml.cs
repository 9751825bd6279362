/*
 * Asks at what height a roof or shade canopy is placed and leaves it in Result. GroundLevel tells
 * a ground placement apart from a cancel, since both leave Result at 0. For a roof, the
 * constructor gathers the decks mated to the component, adds any decks sharing a mate point
 * location with the first of them, pre-fills the highest design height among them, and then shows
 * an elevated-or-ground choice. Choosing elevated, or inserting any non-roof component, opens the
 * height entry panel. btnSubmit_Click clamps and rounds the typed text before the window closes.
 */
using PlayDesigner.Data_Structures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace PlayDesigner.UI.Forms
{
    /// <summary>
    /// Interaction logic for PromptForDeckHeight.xaml
    /// </summary>
    public partial class PromptForDeckHeight : Window
    {
        public int PromptWindowResult;
        public ComponentData ComponentInformation { get; set; }
        private bool _CanOpen = true;
        public bool CanOpen
        {
            get
            {
                return _CanOpen;
            }
            set
            {
                _CanOpen = value;
            }
        }
        public int Result
        {
            get;
            set;
        }

        DesignTab _DesignTab;

        private bool _GroundLevel = false;
        public bool GroundLevel
        {
            get
            {
                return _GroundLevel;
            }
        }

        public bool Plus
        {
            get;
            set;
        }

        bool CompIsRoof = false;
        string deckheight = string.Empty;

        #region window methods

        public PromptForDeckHeight(DesignTab dt, bool Roof, Component2D comp2d)
        {
            #region Screen Population

            InitializeComponent();
            _DesignTab = dt;
            // Null when the component's file name has no entry in the shared dictionary; the
            // default height then falls back to 0, which leaves the height box untouched.
            ComponentInformation = ComponentDataDictionary.Instance.ContainsKey(comp2d.FileName) ? ComponentDataDictionary.Instance[comp2d.FileName] : null;
            CompIsRoof = Roof;
            this.Height = 136;

            Result = 0;

            #region Find selected deck height
            IEnumerable<Component2D> decks = dt.DesignPanel.Children.Cast<UIElement>().Where(comp => comp is Component2D && ((comp as Component2D).Family == "Decks")).Select(comp => comp as Component2D);

            if (Roof)
            {
                List<Component2D> mBmates = DesignTabFunctions.GetComponent2DsFromMatePoint(dt, comp2d);

                //the point of this was to look at two concepts, 1 all mates of the current post, and all mates of those mates
                //so that we can thoroughly compare which decks eahc post has available for roofing.
                if (mBmates.Count > 0 && comp2d.MatePoints.Count > 0 && comp2d.MatePoints.Count < 4 && comp2d.MatesWith.ContainsKey("Decks"))
                {
                    // Collects decks other than the first mate that have a mate point at the same
                    // relative location as one of the first mate's points. Keying by ID stops a
                    // deck from being added twice when several points coincide. This runs only
                    // when the component has one to three mate points, mates with Decks and has at
                    // least one mate.
                    Dictionary<System.Guid, Component2D> secondLevel = new Dictionary<System.Guid, Component2D>();
                    List<System.Windows.Point> firstComp = DesignTabFunctions.GetRelativeMatePointLocations(_DesignTab, mBmates[0], mBmates[0].MatePoints);
                    foreach (Component2D decksComponents in decks)
                    {
                        if (mBmates[0] == decksComponents)
                            continue;

                        List<System.Windows.Point> secondComp = DesignTabFunctions.GetRelativeMatePointLocations(_DesignTab, decksComponents, decksComponents.MatePoints);
                        foreach (System.Windows.Point first in firstComp)
                        {
                            foreach (System.Windows.Point second in secondComp)
                                if (first == second && !secondLevel.ContainsKey(decksComponents.ID))
                                    secondLevel.Add(decksComponents.ID, decksComponents);
                        }
                    }

                    if (secondLevel.Count > 0)
                    {
                        foreach (Component2D addingComps in secondLevel.Values)
                        {
                            mBmates.Add(addingComps);
                        }
                    }
                }

                // Starting at 0 means only positive design heights count; if none qualifies,
                // deckheight stays empty and nothing is pre-filled.
                int HighestDeck = 0;
                foreach (Component2D sd in mBmates)
                {
                    if (sd.DesignHeight > HighestDeck)
                        HighestDeck = sd.DesignHeight;
                }

                deckheight = (HighestDeck != 0) ? HighestDeck.ToString() : string.Empty;
                AskTheUserElevatedOrGround();
            }
            else
                ElevatedChoiceMask(ComponentInformation != null ? ComponentInformation.DefaultHeight : 0);
            #endregion
            #endregion
        }

        private void AskTheUserElevatedOrGround()
        {
            this.GetUserDistance.Visibility = Visibility.Collapsed;
            this.GetElevatedOrGround.Visibility = Visibility.Visible;

        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            int customHeight = 0;
            double userInputDouble = 0;
            bool isDouble = false;
            isDouble = double.TryParse(this.UserDistance.Text, out userInputDouble);

            // Rounds the raw input up to the next multiple of 12 before any clamping: 30 gives
            // ceil(2.5) = 3, so increment is 36.
            double evenFeet = Math.Ceiling(userInputDouble / 12);
            double increment = evenFeet * 12;


           
            // Positive input below 6 is raised to 6 and input above 156 is lowered to 156, while 0
            // and negatives are left alone. A clamped value that is not a multiple of 12 is then
            // replaced by the increment from the raw input, so 3 becomes 6 and then 12, while 160
            // becomes 156, which is kept.
            double min = 6;
            double max = 156;

            if (userInputDouble < min && userInputDouble > 0)
                userInputDouble = min;
            else if (userInputDouble > max)
                userInputDouble = max;

            if(userInputDouble % 12 != 0)
            {
                userInputDouble = increment;
                this.UserDistance.Text = increment.ToString();
            }

            // Result is set only when the value converts to an int divisible by 6. Unparsable text
            // gives 0, which sets Result to 0 and keeps the window open.
            if (int.TryParse(userInputDouble.ToString(), out customHeight))
            {
                if (customHeight % 6 == 0)
                    Result = customHeight;
            }

            if (userInputDouble != 0)
            {
                this.Close();
            }
        }

        private void TextBox_KeyEnterUpdate(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return)
                {
                    TextBox tBox = (TextBox)sender;
                    DependencyProperty prop = TextBox.TextProperty;

                    // Enter submits only when the Text property has a binding, which is pushed to
                    // its source before the submit runs; any exception is swallowed.
                    BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
                    if (binding != null) { binding.UpdateSource(); btnSubmit_Click(sender, e); }
                }
            }
            catch
            {
                //Catch Catastrophic Errors
            }
        }

        #endregion

        #region Button Events

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            
            Result = 0;
            this.Close();
        }

        #endregion

        /// <summary>
        /// Shows the height entry panel and pre-fills it with a non-zero default height and then
        /// with the highest deck height if one was found, so the deck height wins when both exist.
        /// </summary>
        private void ElevatedChoiceMask(int specifiedDefaultHeight)
        {

            if(CompIsRoof)
                this.Title = "Roof Insertion";
            else
                this.Title = "Shade Canopy Insertion";

            _GroundLevel = false;
            this.Height = 193;
            this.GetUserDistance.Visibility = Visibility.Visible;

            if (specifiedDefaultHeight != 0)
                this.UserDistance.Text = specifiedDefaultHeight.ToString();

            if(deckheight != string.Empty)
                this.UserDistance.Text = deckheight;

            this.GetElevatedOrGround.Visibility = Visibility.Collapsed;
            this.UserDistance.Focus();
        }

        private void ElevatedBtn_Click(object sender, RoutedEventArgs e)
        {
            ElevatedChoiceMask(ComponentInformation != null ? ComponentInformation.DefaultHeight : 0);
        }

        /// <summary>
        /// Closes with Result 0 and GroundLevel true, which is the only thing that tells a ground
        /// placement apart from a cancel.
        /// </summary>
        private void GroundBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Result = 0;
            _GroundLevel = true;
            this.Close();
        }
    }
}
