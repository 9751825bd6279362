/*
 * A note record of five strings, each with an unlinked object-typed ...Obj companion that starts
 * null.
 */
namespace PlayDesigner.Data_Structures {
	public class AttachmentNotes {
		private string _LineNumber = string.Empty;
		private string _Reference = string.Empty;
		/// <summary>
		/// This is the only field with a non-empty default. The setter does not restrict it to
		/// those two values, so any string is accepted.
		/// </summary>
		private string _NoteType = "Internal"; //Internal or External
		private string _Note = string.Empty;
		private string _Memo = string.Empty;

		public string LineNumber {
			get {
				return _LineNumber;
			}
			set {
				_LineNumber = value;
			}
		}
		public object LineNumberObj {
			get;
			set;
		}
		public string Reference {
			get {
				return _Reference;
			}
			set {
				_Reference = value;
			}
		}
		public object ReferenceObj {
			get;
			set;
		}
		public string NoteType {
			get {
				return _NoteType;
			}
			set {
				_NoteType = value;
			}
		}
		public object NoteTypeObj {
			get;
			set;
		}
		public string Note {
			get {
				return _Note;
			}
			set {
				_Note = value;
			}
		}
		public object NoteObj {
			get;
			set;
		}
		public string Memo {
			get {
				return _Memo;
			}
			set {
				_Memo = value;
			}
		}
		public object MemoObj {
			get;
			set;
		}
	}
}
