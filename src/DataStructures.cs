/*
 * Holds general-purpose collections: a list with a movable cursor, a dictionary that can be
 * drained oldest-first, and a hash set with case-insensitive string variants. The cursor list
 * keeps one index, with -1 meaning nothing is selected. Step, key and index moves go through GoTo,
 * which raises CursorChanged when that index ends up different. QueuedDictionary keeps its value
 * map and two insertion-order maps in step. Set stores each element as its own key and value. Both
 * can lock with a recursive ReaderWriterLockSlim chosen at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

namespace branelor
{
    /// <summary>
    /// Abstract list whose cursor selects at most one element by position. When a filter is set,
    /// Count and the range checks that use it count only matching items, while indexing still uses
    /// raw positions.
    /// </summary>
    public abstract class ListWithCursor<T> : List<T>, IListWithCursor<T>
    {
        /// <summary>
        /// Selected position, or NullCursor when nothing is selected; GetCurrent returns default(T)
        /// for any value outside 0..Count-1.
        /// </summary>
        private int cursor;
        private const int NullCursor = -1;
        /// <summary>
        /// When true, stepping past either end lands on no selection before wrapping; when false,
        /// it wraps straight to the other end. Both constructors start it true with no selection.
        /// </summary>
        public bool CycleWithNone { get; set; }

        public ListWithCursor() : base()
        {
            this.CycleWithNone = true;
            this.cursor = NullCursor;
        }

        public ListWithCursor(int capacity)
            : base(capacity)
        {
            this.CycleWithNone = true;
            this.cursor = NullCursor;
        }

        /// <summary>
        /// Returns the selected item, or default(T) when nothing valid is selected. With
        /// autoselect, an unselected non-empty list yields its first item without moving the
        /// cursor, so CurrentIndex stays -1.
        /// </summary>
        public T GetCurrent(bool autoselect = false)
        {
            int curs = this.cursor;
            if (curs == NullCursor && this.Count > 0 && autoselect)
                curs = 0;

            return ((curs < 0 || curs >= this.Count) ? default(T) : this[curs]);
        }

        /// <summary>
        /// Hides List&lt;T&gt;.Count, so code typed as List&lt;T&gt; sees the raw count. With a
        /// filter it walks the whole list on every read and counts matches, e.g. five items of
        /// which two pass gives 2.
        /// </summary>
        public int Count
        {
            get
            {
                if (filter == null)
                    return base.Count;

                int rVal = 0;
                foreach (var item in this)
                {
                    if (filter(item))
                        rVal++;
                }
                return rVal;
            }
        }
        public delegate bool FilterDelegate(T item);
        private FilterDelegate filter;
        public FilterDelegate Filter
        {
            get { return this.filter; }
        }
        List<T> filteredList;

        /// <summary>
        /// Raised synchronously by GoTo only; InsertAt, RemoveAt and ResetCursor change the index
        /// without raising it.
        /// </summary>
        public event EventHandler CursorChanged;

        /// <summary>
        /// Uses keys first, then step, then index when several are given, and asserts in debug
        /// builds if none is. The index is compared before and after, so a move that ends where it
        /// began, such as First on the first item, raises no event.
        /// </summary>
        public T GoTo(CursorSteps? step = null, int? index = null, Keys? keys = null)
        {
            var curIndex = this.CurrentIndex;

            T rVal;
            if (keys != null)
                rVal = this.goTo(keys.Value);
            else if (step != null)
                rVal = this.goTo(step.Value);
            else if (index != null)
                rVal = this.goTo(index.Value);
            else
            {
                Debug.Assert(false);
                rVal = default(T);
            }

            if (this.CurrentIndex != curIndex && CursorChanged != null)
            {
                this.CursorChanged(this, new EventArgs());
            }

            return rVal;
        }

        public int CurrentIndex
        {
            get { return this.cursor; }
        }

        public void ResetCursor()
        {
            this.cursor = NullCursor;
        }

        /// <summary>
        /// Unfiltered, returns this[index], which throws outside the raw range. Filtered, it
        /// returns the item at that raw position only if it passes the filter, otherwise
        /// default(T).
        /// </summary>
        public T GetAt(int index)
        {
            var rVal = default(T);
            if (this.filter == null)
                rVal = this[index];
            else
            {
                for (int i = 0; i < base.Count; ++i)
                {
                    if (filter(this[i]) && i == index)
                    {
                        rVal = this[i];
                        break;
                    }
                }
            }
            return rVal;
        }

        /// <summary>
        /// Tab and Down go forward, Up and Shift+Tab go back, Keys.Next and Keys.Prior (PageDown
        /// and PageUp) page, and Ctrl+Home or Ctrl+End jump to the ends. Home or End without
        /// Control matches no case and just returns the current item.
        /// </summary>
        protected T goTo(Keys keys)
        {
            switch (keys)
            {
                case Keys.Tab:
                case Keys.Down:
                    return this.goTo(CursorSteps.Next);

                case Keys.Up:
                case (Keys.Shift | Keys.Tab): // Shift+Tab
                    return this.goTo(CursorSteps.Previous);

                case Keys.Next:
                    return this.goTo(CursorSteps.PageDown);

                case Keys.Prior:
                    return this.goTo(CursorSteps.PageUp);

                case Keys.Home | Keys.Control:
                    return this.goTo(CursorSteps.First);

                case Keys.End | Keys.Control:
                    return this.goTo(CursorSteps.Last);

                default:
                    return this.GetCurrent(false);
            }
        }

        /// <summary>
        /// On an empty list nothing moves and the result is default(T). Next and Previous return
        /// from their own helpers; the other steps set the cursor and fall through to GetCurrent.
        /// </summary>
        protected T goTo(CursorSteps step)
        {
            if (this.Count > 0)
            {
                switch (step)
                {
                    case CursorSteps.Next:
                        return this.goNext();

                    case CursorSteps.Previous:
                        return this.goPrev();

                    case CursorSteps.First:
                        if (this.Count > 0)
                            this.cursor = 0;
                        break;

                    case CursorSteps.Last:
                        this.cursor = this.Count - 1;
                        break;

                    // The page size is forced up to one, and a missing selection starts from 0, so
                    // PageUp from 5 lands on 4 and from -1 lands on 0. The result is clamped at
                    // the first item.
                    case CursorSteps.PageUp:
                        if (this.cursor == NullCursor) this.cursor = 0;
                        int pageUpBy = 0;
                        if (pageUpBy < 1) pageUpBy = 1;
                        if (((this.cursor -= pageUpBy) <= 0)) this.cursor = 0;
                        break;

                    // Clamped at the last item; from no selection it starts at 0 and then steps,
                    // so with three items it lands on index 1.
                    case CursorSteps.PageDown:
                        if (this.cursor == NullCursor) this.cursor = 0;
                        int pageDownBy = 0;
                        if (pageDownBy < 1) pageDownBy = 1;
                        if (((this.cursor += pageDownBy) >= this.Count)) this.cursor = this.Count - 1;
                        break;

                    case CursorSteps.Current:
                        break;

                    default:
                        Debug.Assert(false, "Unexpected CursorSteps value");
                        return default(T);
                }
            }

            return this.GetCurrent(false);
        }

        /// <summary>
        /// Accepts any index below the filtered count, or -1 to clear the selection; any other
        /// value leaves the cursor where it was and returns default(T).
        /// </summary>
        protected T goTo(int index)
        {
            if ((index >= 0 && index < this.Count) || index == NullCursor)
            {
                this.cursor = index;
                return this.GetCurrent(false);
            }
            return default(T);
        }

        /// <summary>
        /// From -1 the increment selects index 0. At the last item it goes to -1 or wraps to 0,
        /// depending on CycleWithNone. With three items and CycleWithNone set, the cursor cycles 0,
        /// 1, 2, -1, 0.
        /// </summary>
        protected T goNext()
        {
            if (this.Count > 0)
            {
                if (this.cursor == this.Count - 1)
                {
                    this.cursor = this.CycleWithNone ? NullCursor : 0;
                }
                else
                {
                    this.cursor++;
                }
            }
            return this.GetCurrent(false);
        }

        /// <summary>
        /// Mirror of goNext: from 0 it goes to -1 or to the last item, and from -1 it selects the
        /// last item, so Previous from no selection starts at the end.
        /// </summary>
        protected T goPrev()
        {
            if (this.Count > 0)
            {
                if (this.cursor == 0)
                    this.cursor = (this.CycleWithNone ? NullCursor : (this.Count - 1));
                else if (this.cursor == NullCursor)
                    this.cursor = this.Count - 1;
                else
                    this.cursor--;
            }
            return this.GetCurrent(false);
        }

        /// <summary>
        /// Inserts default(T) at index (0..Count; other indexes are ignored) and keeps the cursor
        /// on the item it was on.
        /// </summary>
        public void InsertAt(int index)
        {
            if (index >= 0 && index <= this.Count)
            {
                base.Insert(index, default(T));
                // The cursor moves with its item when the insert is at or before it, e.g. cursor 2
                // with an insert at 1 becomes 3. A cursor of -1 is never shifted because index is
                // at least 0.
                if (index <= this.cursor)
                    this.cursor++;
            }
        }

        /// <summary>
        /// This hides List&lt;T&gt;.RemoveAt, so the cursor is only adjusted when called through
        /// this type. Removing the selected item moves the cursor back one; removing an item before
        /// it keeps the cursor on the item it was on.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this.Count)
            {
                base.RemoveAt(index);
                // Compared after removal against the cursor's old index. If the removed item was
                // selected, goPrev picks its predecessor, or -1 or the new last item when it was
                // first. If the removal emptied the list, goPrev leaves the cursor unchanged.
                if (index == this.CurrentIndex)
                {
                    this.goPrev();
                }
                else if (index < this.CurrentIndex)
                    this.cursor--;
            }
        }
    }



    /// <summary>
    /// Dictionary that also remembers insertion order, so Dequeue can remove and return the value
    /// of the oldest remaining key. Items enter only through Add with a key, since Enqueue is not
    /// supported.
    /// </summary>
    public class QueuedDictionary<TKey, TValue> : IQueue<TValue>, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        protected ReaderWriterLockSlim wrLock;
        private Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();


        // this counter keeps the insertion order (FIFO) of the keys, so that Dequeue() can return the oldest item
        private SortedDictionary<BigInteger, TKey> counterToKeyDict = new SortedDictionary<BigInteger, TKey>();

        // here so we don't have to iterate over counterToKey dictionary values.
        private Dictionary<TKey, BigInteger> keyToCounterDict = new Dictionary<TKey, BigInteger>();

        /// <summary>
        /// BigInteger, so the order counter never wraps. A key removed and added again gets a new,
        /// higher number and goes to the back of the queue.
        /// </summary>
        private BigInteger counter = 0;

        public QueuedDictionary(bool threadSafe = false)
        {
            // A null lock means unlocked mode. Recursion is enabled because TryDequeue calls
            // Dequeue, and Dequeue calls Remove, each while the write lock is already held.
            wrLock = threadSafe ? new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion) : null;
        }

        public void Add(TKey key, TValue value)
        {
            if (wrLock != null) wrLock.EnterWriteLock();
            try
            {
                // The dictionary add runs first so a duplicate key throws before either order map
                // changes.
                dict.Add(key, value);

                // Pre-increment makes the first key number 1. The same number goes into both order
                // maps, so Remove can find the counterToKeyDict entry from the key alone.
                counterToKeyDict.Add(++this.counter, key);
                keyToCounterDict.Add(key, counter);
            }
            finally
            {
                if (wrLock != null) wrLock.ExitWriteLock();
            }
        }

        public bool ContainsKey(TKey key)
        {
            if (wrLock != null) wrLock.EnterReadLock();
            var rVal = dict.ContainsKey(key);
            if (wrLock != null) wrLock.ExitReadLock();
            return rVal;
        }

        public ICollection<TKey> Keys
        {
            get
            {
                if (wrLock != null) wrLock.EnterReadLock();
                var rVal = this.dict.Keys;
                if (wrLock != null) wrLock.ExitReadLock();
                return rVal;
            }
        }

        public TValue Remove(TKey key)
        {
            TValue value = default(TValue);

            if (wrLock != null) wrLock.EnterWriteLock();

            if (dict.ContainsKey(key))
            {
                value = dict[key];
                var counter = keyToCounterDict[key];
                dict.Remove(key);
                counterToKeyDict.Remove(counter);
                keyToCounterDict.Remove(key);
            }

            if (wrLock != null) wrLock.ExitWriteLock();
            return value;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (wrLock != null) wrLock.EnterReadLock();
            var rVal = dict.TryGetValue(key, out value);
            if (wrLock != null) wrLock.ExitReadLock();
            return rVal;
        }

        public ICollection<TValue> Values
        {
            get
            {
                // In thread-safe mode Values and the indexer throw NotSupportedException instead
                // of locking.
                if (wrLock != null) throw new NotSupportedException();
                return this.dict.Values;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                if (wrLock != null) throw new NotSupportedException();
                return this.dict[key];
            }
            set
            {
                if (wrLock != null) throw new NotSupportedException();
                // The setter adds rather than replaces, so assigning to an existing key throws
                // from Dictionary.Add.
                this.Add(key, value);
            }
        }

        public void Clear()
        {
            if (wrLock != null) wrLock.EnterWriteLock();

            this.dict.Clear();
            counterToKeyDict.Clear();
            keyToCounterDict.Clear();

            if (wrLock != null) wrLock.ExitWriteLock();
        }

        /// <summary>
        /// False only on an empty queue; a stored null value is dequeued like any other.
        /// </summary>
        public virtual bool TryDequeue(out TValue item)
        {
            // The emptiness check and the Dequeue share one write lock, so no other thread can
            // take the last item between them.
            if (wrLock != null) wrLock.EnterWriteLock();
            var rVal = counterToKeyDict.Count > 0;
            item = this.Dequeue();
            if (wrLock != null) wrLock.ExitWriteLock();
            return rVal;
        }

        public virtual void Enqueue(TValue value)
        {
            throw new NotSupportedException();
        }

        public TValue Dequeue()
        {
            if (wrLock != null) wrLock.EnterWriteLock();

            var rVal = default(TValue);
            if (counterToKeyDict.Count > 0)
            {
                // SortedDictionary orders by counter, so its first entry is the oldest key.
                var oldestKey = counterToKeyDict.First().Value;
                rVal = this.dict[oldestKey];
                this.Remove(oldestKey);
            }

            if (wrLock != null) wrLock.ExitWriteLock();
            return rVal;
        }

        public int Count
        {
            get
            {
                if (wrLock != null) wrLock.EnterReadLock();
                var rVal = this.dict.Count;
                if (wrLock != null) wrLock.ExitReadLock();
                return rVal;
            }
        }

        /// <summary>
        /// Enumeration follows the dictionary's order, not insertion order. When thread-safe, it
        /// runs over a copy taken under the read lock.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            if (wrLock == null) return this.dict.GetEnumerator();
            wrLock.EnterReadLock();
            IEnumerator<KeyValuePair<TKey, TValue>> rVal = this.dict.ToList().GetEnumerator();
            wrLock.ExitReadLock();
            return rVal;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }



    /// <summary>
    /// Hash set over a Dictionary that maps each element to itself, with optional locking and an
    /// optional custom equality comparer. Unlike StringSetCI, it defaults to thread-safe.
    /// </summary>
    public class Set<T> : IEnumerable<T>
    {
        private Dictionary<T, T> dictionary;
        private ReaderWriterLockSlim wrLock;
        private bool threadSafe;

        public Set(bool threadSafe = true, IEqualityComparer<T> comparer = null)
        {
            this.threadSafe = threadSafe;
            this.dictionary = (comparer != null) ? new Dictionary<T, T>(comparer) : new Dictionary<T, T>();
            if (threadSafe) this.wrLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        }

        public virtual bool Add(T value)
        {
            bool added = false;
            // The upgradeable read lock lets the ContainsKey check and the insert act as one step.
            // Only one thread can hold that lock at a time, so two Adds of the same value cannot
            // both succeed, and the second returns false.
            if (threadSafe) wrLock.EnterUpgradeableReadLock();

            if (!this.dictionary.ContainsKey(value))
            {
                if (threadSafe) this.wrLock.EnterWriteLock();
                try
                {
                    this.dictionary.Add(value, value);
                }
                finally
                {
                    if (threadSafe) this.wrLock.ExitWriteLock();
                }
                added = true;
            }

            if (threadSafe) this.wrLock.ExitUpgradeableReadLock();
            return added;
        }

        public void Add(Set<T> set)
        {
            foreach (var value in set)
                this.Add(value);
        }

        /// <summary>
        /// Holds the write lock across the whole batch so readers never see it half-added; the
        /// recursive policy lets each inner Add take its own locks.
        /// </summary>
        public void Add(ICollection<T> values)
        {
            if (threadSafe) wrLock.EnterWriteLock();
            foreach (var value in values)
                this.Add(value);
            if (threadSafe) wrLock.ExitWriteLock();
        }

        public virtual bool Contains(T value)
        {
            bool contains = false;
            if (threadSafe) wrLock.EnterReadLock();
            contains = this.dictionary.ContainsKey(value);
            if (threadSafe) wrLock.ExitReadLock();
            return contains;
        }

        public int Count
        {
            get
            {
                if (threadSafe) wrLock.EnterReadLock();
                int count = this.dictionary.Count;
                if (threadSafe) wrLock.ExitReadLock();
                return count;
            }
        }

        public void Clear()
        {
            if (threadSafe) this.wrLock.EnterWriteLock();
            try
            {
                this.dictionary.Clear();
            }
            finally
            {
                if (threadSafe) this.wrLock.ExitWriteLock();
            }
        }

        public void Remove(T value)
        {
            if (threadSafe) this.wrLock.EnterWriteLock();
            try
            {
                this.dictionary.Remove(value);
            }
            finally
            {
                if (threadSafe) this.wrLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Because the stored value is the first-added element, this returns that instance; in a
        /// StringSetCI holding "abc", looking up "ABC" yields "abc".
        /// </summary>
        public bool TryGetValue(T value, out T result)
        {
            bool ret = false;
            if (threadSafe) wrLock.EnterReadLock();
            ret = this.dictionary.TryGetValue(value, out result);
            if (threadSafe) wrLock.ExitReadLock();
            return ret;
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (threadSafe) wrLock.EnterReadLock();
            // Elements are read from the dictionary keys, which equal the stored values.
            var retval = this.dictionary.Keys.GetEnumerator();
            if (threadSafe) wrLock.ExitReadLock();
            return retval;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// String set using OrdinalIgnoreCase, so "Abc" and "ABC" count as one element; unlocked by
    /// default.
    /// </summary>
    public class StringSetCI : Set<string>
    {
        public StringSetCI(bool threadSafe = false)
            : base(threadSafe, StringComparer.OrdinalIgnoreCase)
        {
        }

        public override bool Add(string value)
        {
            return base.Add(value);
        }

        public override bool Contains(string value)
        {
            return base.Contains(value);
        }
    }

    /// <summary>
    /// A dictionary keyed by strings that ignores case using ordinal comparison.
    /// </summary>
    public class DictionarySetCI<TValue> : Dictionary<string, TValue>
    {
        public DictionarySetCI()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
