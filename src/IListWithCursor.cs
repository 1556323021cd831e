using System.Windows.Forms;

namespace branelor
{
    public interface IListWithCursor<T>
    {
        /// <summary> Gets the value for the selected item, or at the specified index.
        /// If 'autoselect' is false, it is the caller's responsibility to call
        /// 'GoTo(Step, index)' method explicitly
        /// to set the appropriate index.
        /// </summary>
        T GetCurrent(bool autoselect = false);

        /// <summary>
        /// All arguments are optional; which combination takes precedence is up to the
        /// implementation.
        /// </summary>
        T GoTo(
            branelor.CursorSteps? step = null,
            int? index = null,
            Keys? keys = null);

        int CurrentIndex { get; }

        void ResetCursor();

        void InsertAt(int index);

        void RemoveAt(int index);
    }

    /// <summary>
    /// Next is 0, so a default CursorSteps value means Next.
    /// </summary>
    public enum CursorSteps
    {
        Next = 0,
        Previous,
        PageDown,
        PageUp,
        First,
        Last,
        Current
    }
}
