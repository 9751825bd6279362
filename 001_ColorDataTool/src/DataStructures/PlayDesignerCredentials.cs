/*
 * Pairs a hardware id string, empty by default, with a UserEnum role that defaults to Rep, the
 * enum's first member with value 0, so an unassigned role reads as Rep.
 */
using System;

namespace ColorDataTool.DataStructures
{
    public class PlayDesignerCredentials
    {
        #region Getters / Setters

        private string _HardwareID = string.Empty;
        public string HardwareID
        {
            get
            {
                return _HardwareID;
            }
            set
            {
                _HardwareID = value;
            }
        }

        private UserEnum _type = UserEnum.Rep;
        public UserEnum Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        #endregion
    }
}
