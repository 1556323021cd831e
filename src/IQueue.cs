/*
 * Contract for a queue: values go in by Enqueue, come out by Dequeue, and Count gives the size.
 */
namespace branelor
{
    public interface IQueue<TValue>
    {
        void Enqueue(TValue value);

        TValue Dequeue();

        int Count { get; }
    }
}
