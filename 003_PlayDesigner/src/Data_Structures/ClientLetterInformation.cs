/*
 * Holds the date and body of the client letter in one static instance. Each setter stores the
 * value and then raises PropertyChanged with that property's name, so a bound view refreshes.
 */
namespace PlayDesigner.Data_Structures
{
    using System.ComponentModel;

    /// <summary>
    /// The one shared client letter, bound to the client letter tab through property-change
    /// notifications.
    /// </summary>
    public class ClientLetterInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once, when the class is first used, and handed out by Instance.
        /// </summary>
        private static readonly ClientLetterInformation _Instance = new ClientLetterInformation();
        public static ClientLetterInformation Instance { get { return _Instance; } }

        #region Properties
        string _date = string.Empty;
        public string Date
        {
            get { return _date; }
            // The event is raised on every set, even when the new value equals the old one.
            set { _date = value; NotifyPropertyChanged("Date"); }
        }
        string _letterBody = string.Empty;
        public string LetterBody
        {
            get { return _letterBody; }
            set { _letterBody = value; NotifyPropertyChanged("LetterBody"); }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            // With no handler attached, the value is still stored but nobody is told.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
