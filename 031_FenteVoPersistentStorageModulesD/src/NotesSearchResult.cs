using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Class for storage output from method SearchNotesPath
    /// </summary>
    [Serializable]
    public class NotesSearchResult
    {
        /// <summary>
        /// All item can contains (useful for String.Contains(goals))
        /// </summary>
        public const NotesSearchedGoals AllGoals = NotesSearchedGoals.Name | NotesSearchedGoals.Description |
                                                   NotesSearchedGoals.User | NotesSearchedGoals.DateCreate | NotesSearchedGoals.DateModifield;
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="coreObjectType"></param>
        /// <param name="noteId"></param>
        /// <param name="matchedNotesSearchGoals"></param>
        public NotesSearchResult(Guid itemId, CoreObjectType coreObjectType, Guid noteId,
                                 NotesSearchedGoals matchedNotesSearchGoals) : this(itemId, coreObjectType, noteId, matchedNotesSearchGoals, 1)
        {
        }
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="coreObjectType"></param>
        /// <param name="noteId"></param>
        /// <param name="matchedNotesSearchGoals"></param>
        /// <param name="cntOfMatch"></param>
        public NotesSearchResult(Guid itemId, CoreObjectType coreObjectType, Guid noteId,
                                 NotesSearchedGoals matchedNotesSearchGoals, int cntOfMatch)
        {
            // All values are set only here, and the private setters keep a result unchanged
            // afterwards.
            ItemId = itemId;
            CoreObjectType = coreObjectType;
            NoteId = noteId;
            MatchedNotesSearchGoals = matchedNotesSearchGoals;
            // The shorter constructor passes 1, meaning a single match.
            CntOfMatch = cntOfMatch;
        }
        /// <summary>
        /// Id item
        /// </summary>
        public Guid ItemId { get; private set; }
        /// <summary>
        /// Type parent item
        /// </summary>
        public CoreObjectType CoreObjectType { get; private set; }
        /// <summary>
        /// Id note
        /// </summary>
        public Guid NoteId { get; private set; }
        /// <summary>
        /// Flag what was matched in searching
        /// </summary>
        public NotesSearchedGoals MatchedNotesSearchGoals { get; private set; }
        /// <summary>
        /// Count of matched
        /// </summary>
        public int CntOfMatch { get; private set; }
    }
}
