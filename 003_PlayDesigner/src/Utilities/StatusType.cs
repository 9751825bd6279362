using System;

namespace PlayDesigner.Utilities
{
    /// <summary>
    /// One row of the StatusType table: a quote status as the reps see it and as it is kept
    /// inside, with its notes and the colours it is shown in. Two rows with the same values are
    /// the same status, so a list of them can skip repeats.
    /// </summary>
    public class StatusType
    {
        #region Properties
        public string RepStatus { get; set; } = string.Empty;
        public string InternalStatus { get; set; } = string.Empty;
        public string StatusNotes { get; set; } = string.Empty;
        public string Foreground { get; set; } = string.Empty;
        public string Background { get; set; } = string.Empty;
        public int Active { get; set; }
        public int UserDeletable { get; set; }
        public int UserModifiable { get; set; }
        #endregion

        #region Equality
        public override bool Equals(object obj)
        {
            return obj is StatusType other &&
                RepStatus == other.RepStatus &&
                InternalStatus == other.InternalStatus &&
                StatusNotes == other.StatusNotes &&
                Foreground == other.Foreground &&
                Background == other.Background &&
                Active == other.Active &&
                UserDeletable == other.UserDeletable &&
                UserModifiable == other.UserModifiable;
        }

        public override int GetHashCode()
        {
            return (RepStatus ?? string.Empty).GetHashCode() ^ (InternalStatus ?? string.Empty).GetHashCode();
        }
        #endregion
    }
}
