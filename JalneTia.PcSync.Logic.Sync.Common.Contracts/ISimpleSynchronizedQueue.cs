/*
 * Queue contract with a count, Enqueue and Dequeue.
 */
namespace JalneTia.PcSync.Logic.Sync.Common.Contracts
{
    public interface ISimpleSynchronizedQueue<T>
    {
        int Count { get; }

        void Enqueue(T item);

        T Dequeue();
    }
}
