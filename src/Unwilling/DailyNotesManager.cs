using System.Collections.Generic;
using Unwilling.Ink;
using Unwilling.Save;
using Unwilling.Utils;

namespace Unwilling
{
    /// <summary>
    /// The notes that the story writes during a day (Ink's AddDailyNote) are read the next day, when the player
    /// leaves Arthur's home: each new day they become the notes to read today, which the Ink variable notas_new_day
    /// holds (one a line) for the description NOTAS_NEW_DAY. The notes to read today are saved with the game.
    /// </summary>
    public class DailyNotesManager : Singleton<DailyNotesManager>
    {
        private const string NotesInkVariable = "notas_new_day";

        private bool m_hasNotesToRead;
        private List<string> m_notesToReadToday = new List<string>();
        private List<string> m_notesForTomorrow = new List<string>();

        protected DailyNotesManager() { }

        #region Properties

        /// <summary>Whether the notes are shown when the player next leaves Arthur's home.</summary>
        public bool HasNotesToRead
        {
            get { return m_hasNotesToRead; }
            set { m_hasNotesToRead = value; }
        }

        public List<string> NotesToReadToday => m_notesToReadToday;

        #endregion

        private void Awake()
        {
            SaveGameManager.SaveLoaded += LoadNotesFromSave;
            ResetGame.EvResetGame += ResetNotes;
        }

        protected override void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadNotesFromSave;
            ResetGame.EvResetGame -= ResetNotes;
            base.OnDestroy();
        }

        #region Public Functions

        /// <summary>
        /// A note of the story, read tomorrow (once, however many times the story writes it today).
        /// </summary>
        public void AddDailyNote(string note)
        {
            if (!string.IsNullOrEmpty(note) && !m_notesForTomorrow.Contains(note))
            {
                m_notesForTomorrow.Add(note);
            }
        }

        /// <summary>
        /// A new day: yesterday's notes are today's; they are read if there are any.
        /// </summary>
        public void CheckNewDayNotes()
        {
            m_notesToReadToday = new List<string>(m_notesForTomorrow);
            m_notesForTomorrow.Clear();
            m_hasNotesToRead = m_notesToReadToday.Count > 0;
            WriteNotesToInk();
        }

        #endregion

        #region Private Functions

        private void WriteNotesToInk()
        {
            if (InkManager.Instance.GetVarState(NotesInkVariable) != null)
            {
                InkManager.Instance.SetVarState(NotesInkVariable, string.Join("\n", m_notesToReadToday));
            }
        }

        private void LoadNotesFromSave(SaveGameData saveGameData)
        {
            m_notesToReadToday = new List<string>(saveGameData.NotesToRead);
            m_notesForTomorrow.Clear();
            WriteNotesToInk();
        }

        private void ResetNotes()
        {
            m_notesToReadToday.Clear();
            m_notesForTomorrow.Clear();
            m_hasNotesToRead = false;
        }

        #endregion
    }
}
