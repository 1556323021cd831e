/*
 * Exercises the collection types through their public behaviour. It covers ListWithCursor
 * stepping, paging, key navigation, insert and remove bookkeeping and change events, and
 * QueuedDictionary insertion-order dequeue in plain and thread-safe modes. It also covers Set and
 * StringSetCI membership and case-insensitive scheme lookup in UriScheme.Canonicalize. Each test
 * builds its own collection, so no state is shared between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace branelor.Tests
{
    public class CollectionsTests
    {
        /// <summary>
        /// Items only seeds the list through AddRange, so every test runs the cursor logic of
        /// ListWithCursor unchanged.
        /// </summary>
        class Items : ListWithCursor<string>
        {
            public Items(params string[] items) { AddRange(items); }
        }

        [Fact]
        public void ListWithCursorStepsCycleThroughNone()
        {
            var list = new Items("a", "b", "c");
            // A fresh list has no current item, shown as index -1.
            Assert.Equal(-1, list.CurrentIndex);
            Assert.Equal("a", list.GoTo(CursorSteps.Next));
            Assert.Equal("c", list.GoTo(CursorSteps.Last));
            // With CycleWithNone on by default, stepping past either end lands on the empty
            // position before wrapping, so the trace runs a, c, none, a, none, c.
            Assert.Null(list.GoTo(CursorSteps.Next));
            Assert.Equal(-1, list.CurrentIndex);
            Assert.Equal("a", list.GoTo(CursorSteps.Next));
            Assert.Null(list.GoTo(CursorSteps.Previous));
            Assert.Equal("c", list.GoTo(CursorSteps.Previous));

            // With it off, the empty position is skipped: Next from c wraps straight to a, and
            // Previous from a wraps straight to c.
            list.CycleWithNone = false;
            Assert.Equal("a", list.GoTo(CursorSteps.Next));
            Assert.Equal("c", list.GoTo(CursorSteps.Previous));
        }

        [Fact]
        public void ListWithCursorPagesIndexesAndKeys()
        {
            var list = new Items("a", "b", "c");
            // Paging stops at the ends instead of wrapping: from none, PageDown gives b, then c,
            // then stays on c.
            Assert.Equal("b", list.GoTo(CursorSteps.PageDown));
            Assert.Equal("c", list.GoTo(CursorSteps.PageDown));
            Assert.Equal("c", list.GoTo(CursorSteps.PageDown));
            list.GoTo(CursorSteps.First);
            Assert.Equal("a", list.GoTo(CursorSteps.PageUp));

            Assert.Equal("c", list.GoTo(index: 2));
            // An out-of-range index returns null and leaves the cursor where it was, still at
            // index 2.
            Assert.Null(list.GoTo(index: 3));
            Assert.Equal(2, list.CurrentIndex);

            // Keys map onto steps: Ctrl+Home goes to the first item, Down to the next, Shift+Tab
            // to the previous, Escape yields a here, and Ctrl+End goes to the last.
            Assert.Equal("a", list.GoTo(keys: Keys.Control | Keys.Home));
            Assert.Equal("b", list.GoTo(keys: Keys.Down));
            Assert.Equal("a", list.GoTo(keys: Keys.Shift | Keys.Tab));
            Assert.Equal("a", list.GoTo(keys: Keys.Escape));
            Assert.Equal("c", list.GoTo(keys: Keys.Control | Keys.End));
            // After ResetCursor there is no current item, and GetCurrent(true) returns the first
            // item instead of null.
            list.ResetCursor();
            Assert.Null(list.GetCurrent());
            Assert.Equal("a", list.GetCurrent(true));
        }

        [Fact]
        public void ListWithCursorRaisesCursorChangedOnlyOnAMove()
        {
            var list = new Items("a");
            var changes = 0;
            list.CursorChanged += (s, e) => changes++;
            list.GoTo(CursorSteps.Next);
            list.GoTo(CursorSteps.First);
            list.GoTo(index: 5);
            // Only the first GoTo moves the cursor, because First onto the item that is already
            // current and an out-of-range index raise nothing, so the count is 1.
            Assert.Equal(1, changes);
        }

        [Fact]
        public void ListWithCursorInsertAtKeepsTheCursorOnItsItem()
        {
            var list = new Items("a", "b", "c");
            list.GoTo(index: 1);
            // Inserting after the cursor leaves its index alone, while inserting at or before it
            // shifts the index up, so b moves from index 1 to 2 and stays current.
            list.InsertAt(3);
            Assert.Equal("b", list.GetCurrent());
            list.InsertAt(1);
            Assert.Equal(2, list.CurrentIndex);
            Assert.Equal("b", list.GetCurrent());
            list.InsertAt(0);
            Assert.Equal("b", list.GetCurrent());
            // Indexes past the end or below zero insert nothing, so the list keeps the six entries
            // it had after InsertAt(0).
            list.InsertAt(9);
            list.InsertAt(-1);
            Assert.Equal(new[] { null, "a", null, "b", "c", null }, list.ToArray());
        }

        [Fact]
        public void ListWithCursorRemoveAtMovesBackFromTheRemovedItem()
        {
            var list = new Items("a", "b", "c");
            list.GoTo(index: 1);
            // Removing the current item moves the cursor back to the item before it, a.
            list.RemoveAt(1);
            Assert.Equal("a", list.GetCurrent());
            // An out-of-range RemoveAt is ignored, leaving a and c.
            list.RemoveAt(7);
            Assert.Equal(2, list.Count);
            list.GoTo(index: 1);
            // Removing an item before the cursor shifts the index down, so c stays current.
            list.RemoveAt(0);
            Assert.Equal("c", list.GetCurrent());
        }

        [Fact]
        public void QueuedDictionaryDequeuesInInsertionOrder()
        {
            var queue = new QueuedDictionary<string, int>();
            queue.Add("x", 1);
            queue.Add("y", 2);
            queue.Add("z", 3);
            // Remove returns the removed value rather than a bool.
            Assert.Equal(2, queue.Remove("y"));
            // Keys stay unique while queued, so re-adding x throws.
            Assert.Throws<ArgumentException>(() => queue.Add("x", 9));
            // Dequeue follows insertion order and skips y, which Remove took out of the queue as
            // well.
            Assert.Equal(1, queue.Dequeue());
            // The indexer reads without dequeuing, so z is still returned by the next Dequeue.
            Assert.Equal(3, queue["z"]);
            Assert.Equal(3, queue.Dequeue());
            Assert.Equal(0, queue.Count);
            int none;
            Assert.False(queue.TryDequeue(out none));
            // Values only enter with a key through Add, so a bare Enqueue throws
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => queue.Enqueue(4));
        }

        [Fact]
        public void QueuedDictionaryThreadSafeMode()
        {
            // Passing true selects the thread-safe mode, in which Values and the indexer throw and
            // reads go through TryGetValue and TryDequeue.
            var queue = new QueuedDictionary<int, string>(true);
            queue.Add(1, "one");
            queue.Add(2, "two");
            Assert.Throws<ArgumentException>(() => queue.Add(2, "again"));
            // The reader must finish within two seconds, which shows ContainsKey on another thread
            // is not blocked after the adds made here.
            var reader = new System.Threading.Thread(() => queue.ContainsKey(1)) { IsBackground = true };
            reader.Start();
            Assert.True(reader.Join(2000));
            string value;
            Assert.True(queue.TryGetValue(2, out value));
            Assert.Throws<NotSupportedException>(() => queue.Values);
            Assert.Throws<NotSupportedException>(() => queue[1]);
            Assert.True(queue.TryDequeue(out value));
            Assert.Equal("one", value);
            Assert.True(queue.TryDequeue(out value));
            Assert.False(queue.TryDequeue(out value));
            // Once an entry is dequeued, its key no longer answers lookups.
            Assert.False(queue.ContainsKey(2));
        }

        [Fact]
        public void SetEnumeratesItsValuesEitherWay()
        {
            var set = new Set<string>();
            // Add reports whether the value was new, so a duplicate returns false.
            Assert.True(set.Add("x"));
            Assert.False(set.Add("x"));
            set.Add(new List<string> { "y", "z" });
            set.Remove("z");
            // Both sides are sorted, so the check does not rely on the set's enumeration order.
            Assert.Equal(new[] { "x", "y" }, set.OrderBy(v => v));
            var plain = new List<object>();
            // The cast to non-generic IEnumerable checks that the second enumerator yields the
            // same values.
            foreach (var item in (IEnumerable)set) plain.Add(item);
            Assert.Equal(new object[] { "x", "y" }, plain.OrderBy(v => v));
            set.Clear();
            Assert.Equal(0, set.Count);
        }

        [Fact]
        public void StringSetCIKeepsTheStoredCasing()
        {
            var set = new StringSetCI();
            set.Add("Hello");
            Assert.False(set.Add("HELLO"));
            Assert.True(set.Contains("hello"));
            string stored;
            Assert.True(set.TryGetValue("hELLO", out stored));
            // TryGetValue hands back the spelling stored first, not the lookup text.
            Assert.Equal("Hello", stored);
            var copy = new StringSetCI();
            copy.Add(set);
            Assert.True(copy.Contains("HELLO"));
        }

        [Fact]
        public void DictionarySetCILetsCanonicalizeIgnoreCase()
        {
            // A colon-only HTP: and a mixed-case Https followed by backslashes are both expected
            // back as canonical lowercase schemes ending in ://.
            Assert.Equal("http://", UriScheme.Canonicalize("HTP:"));
            Assert.Equal("https://", UriScheme.Canonicalize("Https\\\\"));
        }
    }
}
