/*
 * Holds the rows of one constant data table in file order and indexes them by n_ID. Load replaces
 * both collections with what TableReader returns. Until Load runs the table is empty, Count is 0
 * and every id lookup returns null. Lookup by id goes through the dictionary, while Select and
 * SelectFirst scan the list in order.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.ConstData
{
    public class Table<T> where T : ConstDataObject, new()
    {
        private List<T> list = new List<T>();
        private Dictionary<int, T> map = new Dictionary<int, T>();

        public Table() { }

        public int Count
        {
            get
            {
                // Counts rows, including rows that share an n_ID, so Count can exceed the number
                // of distinct ids.
                return list.Count;
            }
        }

        public T this[int id]
        {
            get
            {
                T row = null;
                // A missing id leaves row null, so the indexer returns null rather than throwing.
                map.TryGetValue(id, out row);
                return row;
            }
        }

        public IEnumerable<T> Select()
        {
            // Returns the stored list itself, not a copy; a later Load swaps in a new list without
            // affecting this one.
            return list;
        }

        public IEnumerable<T> Select(Filter<T> filter)
        {
            // Lazy: the list is read and filter is called only while the caller enumerates the
            // result.
            foreach (T row in list)
            {
                if (filter(row))
                {
                    yield return row;
                }
            }
        }

        public T SelectFirst(Filter<T> filter)
        {
            foreach (T row in list)
            {
                if (filter(row))
                {
                    return row;
                }
            }
            // Null when no row makes filter return true, including when the table is empty.
            return null;
        }

        internal void Load(string file)
        {
            list = TableReader.Read<T>(file);
            map = new Dictionary<int, T>(list.Count);
            foreach (T row in list)
            {
                // A later row with the same n_ID overwrites an earlier one in map, while list
                // keeps both rows.
                map[row.n_ID] = row;
            }
        }
    }
}
