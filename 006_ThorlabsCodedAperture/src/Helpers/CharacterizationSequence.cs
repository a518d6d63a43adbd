/*
 * Holds characterization values as a map from row to index to value, with each method locking one
 * shared object. AddRecord inserts or overwrites a value and reports what was new, GetRecord and
 * TryGetRecord read values, DropEdges trims two rows, and RowsBySorting ranks rows by the value
 * stored under one index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.CodedAperture.Helpers
{
    public class CharacterizationSequence
    {
        public int Rows
        {
            get { return _sequence.Count; }
        }

        object _lockSequence = new object();
        private readonly Dictionary<int, Dictionary<int, double>> _sequence;

        public CharacterizationSequence()
        {
            _sequence = new Dictionary<int, Dictionary<int, double>>();
        }

        /// <summary>
        /// Item1 is true when this call created the row, and Item2 is true when the index was new
        /// in that row. For example, AddRecord(5, 0, 1.2) on an empty sequence gives (true, true),
        /// and repeating it overwrites the value and gives (false, false).
        /// </summary>
        public Tuple<bool, bool> AddRecord(int row, int index, double record)
        {
            var rowAdded = false;
            var firstRecord = false;
            lock (_lockSequence)
            {
                if (!_sequence.ContainsKey(row))
                {
                    _sequence.Add(row, new Dictionary<int, double>());
                    rowAdded = true;
                }

                if (_sequence[row].ContainsKey(index))
                    _sequence[row][index] = record;
                else
                {
                    _sequence[row].Add(index, record);
                    firstRecord = true;
                }
            }

            return new Tuple<bool, bool>(rowAdded, firstRecord);
        }

        public double GetRecord(int row, int index)
        {
            lock (_lockSequence)
            {
                if (!_sequence.ContainsKey(row))
                    throw new ArgumentOutOfRangeException("row");
                if (!_sequence[row].ContainsKey(index))
                    throw new ArgumentOutOfRangeException("index");

                return _sequence[row][index];
            }
        }

        public bool TryGetRecord(int row, int index, out double record)
        {
            lock (_lockSequence)
            {
                if (_sequence.TryGetValue(row, out var va) && va.TryGetValue(index, out record))
                    return true;

                // On a miss the out value is 0, so callers must check the return value to tell it
                // from a stored 0.
                record = 0;
                return false;
            }
        }

        public void DropEdges()
        {
            lock (_lockSequence)
            {
                // Fewer than three rows are left untouched, so trimming cannot empty the sequence.
                // The removed rows are the first and last keys in dictionary enumeration order,
                // which need not be the smallest and largest row numbers.
                if (_sequence == null || _sequence.Count < 3) return;
                var first = _sequence.Keys.First();
                var last = _sequence.Keys.Last();
                _sequence.Remove(first);
                _sequence.Remove(last);
            }
        }

        public IEnumerable<int> RowsBySorting(int index, bool decreasing = true)
        {
            lock (_lockSequence)
            {
                if (_sequence.Count == 0)
                    return new int[0];
                // Rows lacking the index are skipped, so the result can be shorter than Rows. The
                // list is sorted ascending and reversed for decreasing order, and rows with equal
                // values may come out in either order.
                var temp = _sequence.Where(x => x.Value != null && x.Value.ContainsKey(index)).ToList();
                if (!temp.Any())
                    return new int[0];
                temp.Sort((first, second) => first.Value[index].CompareTo(second.Value[index]));
                if (decreasing) temp.Reverse();
                return temp.Select(y => y.Key).ToList();
            }
        }
    }
}
