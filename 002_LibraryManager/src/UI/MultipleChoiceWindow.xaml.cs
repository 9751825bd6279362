using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LibraryManager.UI
{
    public partial class MultipleChoiceWindow : Window
    {
        #region PublicProperties

        public string Choice
        {
            get
            {
                return _Choice;
            }
            set
            {
                _Choice = value;
            }
        }
        #endregion

        #region PrivateFields

        private string _Choice = string.Empty;

        #endregion                

        #region Constructors

        public MultipleChoiceWindow(string title, string question, int width, List<string> choices)
        {
            this.InitializeComponent();

            CreateChoiceButtons(choices);
            QuestionLbl.Content = question;
            this.Title = title;
            this.Width = width;
        }

        #endregion


        #region Methods

        // Create buttons for each of the choice values passed in.
        private void CreateChoiceButtons(List<string> choices)
        {
            foreach (var choice in choices)
            {
                Button newButton = new Button
                {
                    Content = choice,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(5, 0, 5, 0),
                    Style = ChoiceBtnTemplate.Style,
                    MinWidth= 60,
                };

                if (choice != choices.First())
                {
                    newButton.Margin = new Thickness(5, 0, 0, 0);
                }

                // Add event handler to handle the click of the choice.
                newButton.Click += ChoiceButton_Click;

                // Add the new button to the parent stackpanel.
                ButtonStack.Children.Add(newButton);
            }
        }

        private void ChoiceButton_Click(object sender, RoutedEventArgs e)
        {
            // Capture the Choice value...basically, whatever the text of the button is...and then Close.
            Choice = (sender as Button).Content.ToString();
            this.Close();
        }
        #endregion
    }
}
