/*
 * A set of distinct items kept as the keys of a dictionary; the bool stored for each key is always
 * true and is never read back.
 */
using System.Collections.Generic;

namespace TheDefender2
{
    public class HashSet<E>
    {
        Dictionary<E, bool> items = new Dictionary<E, bool>();

        public HashSet()
        {
        }

        public void Add(E item)
        {
            // Adding an item that is already present does nothing, whereas Dictionary.Add would
            // throw on a duplicate key.
            if (!items.ContainsKey(item))
            {
                items.Add(item, true);
            }
        }

        public void Remove(E item)
        {
            items.Remove(item);
        }

        public bool Contains(E item)
        {
            return items.ContainsKey(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerable<E> Items
        {
            get
            {
                return this.items.Keys;
            }
        }
    }
}
