/*
 * Wraps a ChildNote for display, exposing its text and its created and updated times as formatted
 * read-only strings.
 */
using Provider.Version1;
using System;

namespace Provider.Version1
{
    public class ChildNoteItem : BaseViewModel
    {
        private ChildNote note;
        public ChildNoteItem(ChildNote note)
        {
            this.note = note;
        }

        public string Note { get { return note.Note; } }

        public string CreatedOn { get { return $"Date Created: {note.CreatedOn.ToString("dd/MM/yyyy hh:mm tt")}"; } }
        /// <summary>
        /// When UpdatedOn equals CreatedOn, the note has no separate update line and this returns
        /// an empty string.
        /// </summary>
        public string LastUpdatedOn { get { return note.CreatedOn.Equals(note.UpdatedOn) ? string.Empty : $"Last Updated: {note.UpdatedOn.ToString("dd/MM/yyyy hh:mm tt")}"; } }
    }
}
