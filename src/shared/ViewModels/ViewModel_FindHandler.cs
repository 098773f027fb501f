using System;
using System.Collections.Generic;

namespace ruff.shared.ViewModels
{
    /// <summary>Finds every match of a query in a text and steps through them.</summary>
    public class ViewModel_FindHandler
    {
        protected int _current = -1;
        protected int _length;
        protected List<int> _matches = new List<int>();

        /// <summary>
        /// Finds every match of query in text, ignoring case and not overlapping. The current
        /// match is the first one at or after from, else the first one.
        /// </summary>
        protected void find(string text, string query, int from)
        {
            _matches.Clear();
            _length = query.Length;
            for (int i = query == "" ? -1 : text.IndexOf(query, StringComparison.OrdinalIgnoreCase); i >= 0; i = text.IndexOf(query, i + _length, StringComparison.OrdinalIgnoreCase))
            {
                _matches.Add(i);
            }
            _current = _matches.Count == 0 ? -1 : Math.Max(0, _matches.FindIndex(m => m >= from));
        }

        /// <summary>The current match counted from 1, or 0 when there is none</summary>
        public int matchOn()
        {
            return _current + 1;
        }

        public int numMatches()
        {
            return _matches.Count;
        }

        /// <summary>Steps the current match forward (+1) or back (-1), wrapping round</summary>
        protected void step(int by)
        {
            if (_matches.Count > 0)
            {
                _current = (_current + by + _matches.Count) % _matches.Count;
            }
        }
    }
}
