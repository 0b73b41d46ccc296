namespace Provider
{
    /// <summary>
    /// One attendance row of the note page; removing the row leaves its attendance out of the send.
    /// </summary>
    public class AttendanceForNoteViewModel
    {
        public AttendanceNoteResponseDTO Model { get; }

        public string ChildName => Model.ChildName;

        public AttendanceForNoteViewModel(AttendanceNoteResponseDTO model)
        {
            Model = model;
        }
    }
}
