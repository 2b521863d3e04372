namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Enumeration of callback reasons and types on client
    /// </summary>
    public static class WcfConst
    {
        /// <summary>
        /// Callback types
        /// </summary>
        public enum CallbackTypes
        {
            /// <summary>
            /// Data events start at 0 and link events at 10, so the two groups can be told apart by
            /// range.
            /// </summary>
            DataAdd = 0,
            DataDel = 1,
            DataUpd = 2,
            /// <summary>
            /// Link events begin at 10.
            /// </summary>
            LinksAdd = 10,
            LinksDel = 11,
            LinkMove = 12
        }

        /// <summary>
        /// Callback note types
        /// </summary>
        public enum CallbackNoteTypes
        {
            /// <summary>
            /// Events on notes start at 0 and events on their attached data at 10.
            /// </summary>
            NoteAdd = 0,
            NoteDel = 1,
            NotesAllDel = 2,
            NoteUpdate = 3,
            /// <summary>
            /// Events on attached note data begin at 10.
            /// </summary>
            NoteDataAdd = 10,
            NoteDataDel = 11,
            NoteDataUpdate = 12
        }

        /// <summary>
        /// The value reported by StartingStateOfPs.
        /// </summary>
        public enum StartStateOfPs
        {
            AllIsOk = 0,
            /// <summary>
            /// The name says this state is reported one time.
            /// </summary>
            CorruptedDataOneTimeInfo = 1,
        }
    }

}
