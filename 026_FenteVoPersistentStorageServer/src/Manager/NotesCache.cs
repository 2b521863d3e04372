/*
 * Keeps notes in memory grouped first by CoreObjectType and then by the Guid of the noted item,
 * with each pair holding a list of notes. AddNote builds the nested containers on demand. Lookups,
 * updates and deletions by note id walk every type, item and list until the first matching id.
 * TextSearch picks notes by type and by an optional set of note ids, and asks IsMatchNote to test
 * each selected field of each note. It collects one NotesSearchResult per matched field, with the
 * occurrence count from IsMatchString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Manager
{
    [Serializable]
    internal class NotesCache
    {
        /// <summary>
        /// The outer key is the object type and the inner key is the id of the noted item. An inner
        /// dictionary can stay behind empty after DeleteNotes, but DeleteNote drops an item's list
        /// as soon as it becomes empty.
        /// </summary>
        private readonly Dictionary<CoreObjectType, Dictionary<Guid, List<Note>>> _notesContainer;
        
        public NotesCache()
        {
            _notesContainer = new Dictionary<CoreObjectType, Dictionary<Guid, List<Note>>>();
        }

        /// <summary>
        /// Hands back the stored list itself rather than a copy, so any change the caller makes to
        /// it changes the cache. notes is null whenever false is returned.
        /// </summary>
        public bool GetNotes(out List<Note> notes, CoreObjectType type, Guid notedItemId)
        {
            notes = null;

            if (_notesContainer.ContainsKey(type) && _notesContainer[type].ContainsKey(notedItemId))
            {
                notes = _notesContainer[type][notedItemId];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored Note instance, unlike GetNote(Guid), which returns a clone. The out
        /// parameter reports the type the note was found under. When no note matches, it returns
        /// null and type stays CoreObjectType.Log. If one list holds the same id twice, Single
        /// throws.
        /// </summary>
        public Note GetNote(Guid noteId, out CoreObjectType type)
        {
            type = CoreObjectType.Log;
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> item1 in _notesContainer)
            {
                foreach (KeyValuePair<Guid, List<Note>> item in item1.Value)
                {
                    if (item.Value.Exists(p => p.Id == noteId))
                    {
                        type = item1.Key;
                        return item.Value.Single(p => p.Id == noteId);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Missing type and item containers are created first. The id is not checked, so adding a
        /// note that is already present stores a second entry.
        /// </summary>
        public void AddNote(Note note, CoreObjectType type, Guid notedItemId)
        {
            if (!_notesContainer.ContainsKey(type))
            {
                _notesContainer.Add(type, new Dictionary<Guid, List<Note>>());
            }
            if (!_notesContainer[type].ContainsKey(notedItemId))
            {
                _notesContainer[type].Add(notedItemId, new List<Note>());
            }
            _notesContainer[type][notedItemId].Add(note);
        }

        public bool DeleteNote(Guid noteId)
        {
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> keyValuePair in _notesContainer)
            {
                foreach (KeyValuePair<Guid, List<Note>> item in keyValuePair.Value)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if(item.Value[i].Id.CompareTo(noteId) == 0)
                            {
                                item.Value.RemoveAt(i);
                                // in list is no notes than delete it from dictionary
                                if(item.Value.Count == 0)
                                {
                                    keyValuePair.Value.Remove(item.Key);
                                }
                                // Leaving the loops at once stops the enumeration of the
                                // dictionary that was just modified from continuing, which would
                                // throw. Only the first note with this id is removed.
                                return true;
                            }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a clone, so edits to the result reach the cache only through UpdateNote.
        /// </summary>
        public Note GetNote(Guid noteId)
        {
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> keyValuePair in _notesContainer)
            {
                foreach (KeyValuePair<Guid, List<Note>> item in keyValuePair.Value)
                {
                    foreach (Note note in item.Value)
                    {
                        if(note.Id.CompareTo(noteId) == 0)
                        {
                            return note.Clone() as Note;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Does the same walk as GetNote but only reports whether any list holds the id.
        /// </summary>
        public bool Exist(Guid noteId)
        {
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> keyValuePair in _notesContainer)
            {
                foreach (KeyValuePair<Guid, List<Note>> item in keyValuePair.Value)
                {
                    if (item.Value.Exists(p => p.Id==noteId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes every note of one noted item at once and returns false when the type or the item
        /// is unknown. The type's inner dictionary stays even if it becomes empty.
        /// </summary>
        public bool DeleteNotes(CoreObjectType type, Guid notedItemId)
        {
            if (_notesContainer.ContainsKey(type))
            {
                if (_notesContainer[type].ContainsKey(notedItemId))
                {
                    _notesContainer[type].Remove(notedItemId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Puts n in the position of the stored note with the same id, so the note stays under its
        /// original type and noted item. Returns false when no note has that id.
        /// </summary>
        public bool UpdateNote(Note n)
        {
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> keyValuePair in _notesContainer)
            {
                foreach (KeyValuePair<Guid, List<Note>> item in keyValuePair.Value)
                {
                    for(int i = 0; i < item.Value.Count;i++)
                    {
                        if(item.Value[i].Id.CompareTo(n.Id) == 0)
                        {
                            item.Value[i] = n;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A null typesForSearching searches every type, and a null suspectNotes searches every
        /// note; otherwise only the listed types and note ids are tested. A note that matches in
        /// three fields adds three results.
        /// </summary>
        public List<NotesSearchResult> TextSearch(string searchedText, NotesSearchedGoals searchGoals, List<CoreObjectType> typesForSearching, List<Guid> suspectNotes)
        {
            List<NotesSearchResult> ret = new List<NotesSearchResult>();
            foreach (KeyValuePair<CoreObjectType, Dictionary<Guid, List<Note>>> keyValuePair in _notesContainer)
            {
                if(typesForSearching == null || typesForSearching.Contains(keyValuePair.Key))
                {
                    foreach (KeyValuePair<Guid, List<Note>> item in keyValuePair.Value)
                    {
                        foreach (Note note in item.Value)
                        {
                            if(suspectNotes == null || suspectNotes.Contains(note.Id))
                            {
                                List<NotesSearchResult> resultsInNote;
                                if(IsMatchNote(searchedText, searchGoals, note, item.Key, keyValuePair.Key, out resultsInNote))
                                {
                                    ret.AddRange(resultsInNote);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Each selected field is tested on its own and gets its own result, carrying that field's
        /// flag and match count. So resultsInNote holds zero to five entries, and the return value
        /// is true when it has any.
        /// </summary>
        private bool IsMatchNote(string searchedText, NotesSearchedGoals searchGoals, Note note, Guid itemId, CoreObjectType coreObjectType, out List<NotesSearchResult> resultsInNote)
        {
            resultsInNote = new List<NotesSearchResult>();
            NotesSearchResult result;
            bool ret = false;
            int matchCount;

            #region add date of create
            // Dates are turned into text with the invariant culture, so the searched text must
            // follow that format whatever the server culture is.
            if(IsFlagSearchedGoals(searchGoals, NotesSearchedGoals.DateCreate))
            {
                if(IsMatchString(searchedText, note.CreateDateTime.ToString(CultureInfo.InvariantCulture), out matchCount))
                {
                    ret = true;
                    result = new NotesSearchResult(itemId, coreObjectType, note.Id, NotesSearchedGoals.DateCreate, matchCount);
                    resultsInNote.Add(result);
                }
            }
            #endregion

            #region add date of modify
            if(IsFlagSearchedGoals(searchGoals, NotesSearchedGoals.DateModifield))
            {
                if(IsMatchString(searchedText, note.ModifiedDateTime.ToString(CultureInfo.InvariantCulture), out matchCount))
                {
                    ret = true;
                    result = new NotesSearchResult(itemId, coreObjectType, note.Id, NotesSearchedGoals.DateModifield, matchCount);
                    resultsInNote.Add(result);
                }
            }
            #endregion

            #region add name
            // A null Name only matches when searchedText is null as well, as IsMatchString treats
            // two nulls as one match.
            if (IsFlagSearchedGoals(searchGoals, NotesSearchedGoals.Name) && IsMatchString(searchedText, note.Name, out matchCount))
            {
                ret = true;
                result = new NotesSearchResult(itemId, coreObjectType, note.Id, NotesSearchedGoals.Name, matchCount);
                resultsInNote.Add(result);
            }
            #endregion

            #region add description
            if (IsFlagSearchedGoals(searchGoals,NotesSearchedGoals.Description) && IsMatchString(searchedText, note.Description, out matchCount))
            {
                ret = true;
                result = new NotesSearchResult(itemId, coreObjectType, note.Id, NotesSearchedGoals.Description, matchCount);
                resultsInNote.Add(result);
            }
            #endregion

            #region add user
            if (IsFlagSearchedGoals(searchGoals, NotesSearchedGoals.User) && IsMatchString(searchedText, note.User, out matchCount))
            {
                ret = true;
                result = new NotesSearchResult(itemId, coreObjectType, note.Id, NotesSearchedGoals.User, matchCount);
                resultsInNote.Add(result);
            }
            #endregion

            return ret;
        }

        /// <summary>
        /// True only when every bit of expect is set in value, so a combined searchGoals such as
        /// Name | User selects both fields.
        /// </summary>
        private bool IsFlagSearchedGoals(NotesSearchedGoals value, NotesSearchedGoals expect)
        {
            return (value & expect) ==  expect;
        }

        /// <summary>
        /// Counts non-overlapping, case-insensitive occurrences under the current culture. Two null
        /// strings count as one match. A null or empty searchedText with a non-null text, or a null
        /// text with a non-null searchedText, gives zero and false.
        /// </summary>
        private bool IsMatchString(string searchedText, string text, out int matchCount)
        {
            matchCount = 0;
            int findIndex = 0;
            int startFindPos = 0;

            if(searchedText == null && text == null)
            {
                matchCount = 1;
                return true;
            }

            if(searchedText != null && searchedText.Length > 0 && text != null)
            {
                // For example, searching "ab" in "abab" finds index 0, restarts at 2, finds 2,
                // restarts at 4 and stops with a count of 2. Searching "aa" in "aaa" counts 1,
                // because the search resumes after the whole match.
                while (startFindPos < text.Length && findIndex > -1)
                {
                    findIndex = text.IndexOf(searchedText, startFindPos, StringComparison.CurrentCultureIgnoreCase);
                    if(findIndex > -1)
                    {
                        matchCount++;
                        startFindPos = findIndex + searchedText.Length;
                    }
                }
            }

            if(matchCount > 0)
            {
                return true;
            }

            return false;
        }
    }
}
