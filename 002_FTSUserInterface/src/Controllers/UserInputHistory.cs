using System.Collections;
using System.Collections.Generic;

namespace FTSUserInterface.Controllers
{
    /// <summary>
    /// One history item: the expression and either the scalar result or the name of the trace where
    /// it was stored.
    /// </summary>
    struct UserEntry 
    {
        public string expression;
        public string result;

        public UserEntry(string expression, string result)
        {
            this.expression = expression;
            this.result = result;
        }
    }

    /// <summary>
    /// User input history.
    /// </summary>
    sealed class UserInputHistory : IEnumerable
    {
        List<UserEntry> entries;

        public UserInputHistory()
        {
            entries = new List<UserEntry>();
        }

        public void Add(string expression, string result)
        {
            entries.Add(new UserEntry(expression, result));
        }

        /// <summary>
        /// How many items are in the queue.
        /// </summary>
        public int Count { get { return entries.Count; } }

        /// <summary>
        /// Get an item in the queue by its index.
        /// If you want to go from newest to oldest: Count-1 to 0
        /// If you wnat to go from oldest to newest: 0 to Count-1
        /// </summary>
        public UserEntry this[int index] { get { return entries[index]; } }

        /// <summary>
        /// Yield all items in the queue, from oldest to newest.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return entries.GetEnumerator();
        }
    }
}
