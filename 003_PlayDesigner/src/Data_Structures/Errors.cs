/*
 * Collects error messages in one shared instance and shows them later, each in its own modal
 * message window, in the order they were added. Identical messages are kept only once, and
 * DisplayErrors empties the list after the last window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StringHelper;


namespace PlayDesigner.Data_Structures
{
    public class Errors
    {
        private List<string> _errorList = new List<string>();
        public void DisplayErrors()
        {
            foreach (string Error in _errorList)
            {
                PlayDesigner.UI.MessageWindow mW = new PlayDesigner.UI.MessageWindow("Quavivan Content Error", Error, 300, true);
                mW.ShowDialog();
            }
            _errorList.Clear();
        }

        public void AddError(string error)
        {
            if(!_errorList.Contains(error))
                _errorList.Add(error);
        }

        private Errors()
        {
            //CLOSED Class
        }

        public static Errors Instance
        {
            get
            {
                return _Instance;
            }
        }
        private static readonly Errors _Instance = new Errors();
    }
}
