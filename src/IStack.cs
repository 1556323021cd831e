using System.Collections.Generic;

namespace branelor
{
    /// <summary>
    /// Last-in, first-out contract; when AllowNullEntries is false, implementations may reject null
    /// values in Push.
    /// </summary>
    public interface IStack<TValue>
    {
        /// <summary>
        /// Adds an object to the top of the <see cref="Stack{T}"/>
        /// </summary>
        /// <param name="value">The object to push onto the <see cref="Stack{T}"/>.
        /// The value can be null for reference types.</param>
        void Push(TValue value);

        /// <summary>
        /// Removes and returns the item at the top of the <see cref="Stack{T}"/>
        /// </summary>
        TValue Pop();

        int Count { get; }

        TValue Peek();

        bool AllowNullEntries { get; }
    }
}
