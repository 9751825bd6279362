/*
 * Holds one bug report record with its user, application, subject, feedback text, reply and an
 * attached file, all as settable properties with no checks. ID starts at -1, both dates at
 * DateTime.MinValue, strings empty and FileSize at 0; these are the values a caller sees for any
 * field never set.
 */
using PlayDesigner.Data_Structures;
using System;

namespace PlayDesigner.Data_Structures
{
    public class BugReportData
    {
        private int _ID = -1;
        private string _BRNumber = string.Empty;
        private string _Username = string.Empty;
        private string _Application = string.Empty;
        /// <summary>
        /// new DateTime() equals DateTime.MinValue with an unspecified Kind; ModifiedDate is not
        /// updated when other properties change.
        /// </summary>
        private DateTime _Date = new DateTime();
        private DateTime _ModifiedDate = new DateTime();
        private string _Subject = string.Empty;
        private string _Feedback = string.Empty;
        /// <summary>
        /// OriginalFeedback is a separate field; nothing here copies Feedback into it, so the
        /// caller must set both.
        /// </summary>
        private string _OriginalFeedback = string.Empty;
        private string _Reply = string.Empty;
        private string _ReplyUser = string.Empty;
        /// <summary>
        /// Filename and FileSize sit here and on AttachedFile independently; changing one pair does
        /// not update the other.
        /// </summary>
        private string _Filename = string.Empty;
        private double _FileSize = 0;
        /// <summary>
        /// Each report creates its own BugReportFile, so AttachedFile is non-null until a caller
        /// assigns null.
        /// </summary>
        private BugReportFile _AttachedFile = new BugReportFile();

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        public string BRNumber
        {
            get { return _BRNumber; }
            set { _BRNumber = value; }
        }
        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }
        public string Application
        {
            get { return _Application; }
            set { _Application = value; }
        }
        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        public DateTime ModifiedDate
        {
            get { return _ModifiedDate; }
            set { _ModifiedDate = value; }
        }
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        public string Feedback
        {
            get { return _Feedback; }
            set { _Feedback = value; }
        }
        public string OriginalFeedback
        {
            get { return _OriginalFeedback; }
            set { _OriginalFeedback = value; }
        }
        public string Reply
        {
            get { return _Reply; }
            set { _Reply = value; }
        }
        public string ReplyUser
        {
            get { return _ReplyUser; }
            set { _ReplyUser = value; }
        }
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public double FileSize
        {
            get { return _FileSize; }
            set { _FileSize = value; }
        }
        public BugReportFile AttachedFile
        {
            get { return _AttachedFile; }
            set { _AttachedFile = value; }
        }
    }
}
