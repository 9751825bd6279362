/*
 * Pairs a StackPanel with its note record. Both start as fresh instances, so neither is null
 * unless a caller sets it so.
 */
using System.Windows.Controls;

namespace PlayDesigner.Data_Structures {
	public class AttachmentNoteType {
		private StackPanel _NoteStack = new StackPanel();
		private AttachmentNotes _AttachmentNote = new AttachmentNotes();

		public StackPanel NoteStack {
			get {
				return _NoteStack;
			}
			set {
				_NoteStack = value;
			}
		}
		public AttachmentNotes AttachmentNote {
			get {
				return _AttachmentNote;
			}
			set {
				_AttachmentNote = value;
			}
		}
	}
}
