namespace JalneTia.PcSync.Logic.Sync.Common
{
    using System;
    using System.Collections.Generic;

    using JalneTia.PcSync.Logic.Sync.Common.Contracts;

    /// <summary>
    /// A simple synchronized queue.
    /// </summary>
    /// <typeparam name="T">Generic type</typeparam>
    public class SimpleSynchronizedQueue<T> : ISimpleSynchronizedQueue<T> where T : class
    {
        private readonly Queue<T> queue;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleSynchronizedQueue{T}"/> class.
        /// </summary>
        public SimpleSynchronizedQueue()
        {
            this.queue = new Queue<T>();
        }

        /// <summary>
        /// Gets the item count.
        /// </summary>
        public int Count
        {
            get
            {
                lock (this.queue)
                {
                    return this.queue.Count;
                }
            }
        }

        /// <summary>
        /// Adds a new item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Enqueue(T item)
        {
            // Null is ignored, so that Dequeue can use null to mean an empty queue.
            if (item == null)
            {
                return;
            }

            lock (this.queue)
            {
                this.queue.Enqueue(item);
            }
        }

        /// <summary>
        /// Gets the item or null if the queue is empty.
        /// </summary>
        /// <returns>The item</returns>
        public T Dequeue()
        {
            try
            {
                // The internal queue is used as the lock, and it is never exposed outside the
                // class.
                lock (this.queue)
                {
                    return this.queue.Dequeue();
                }
            }
            catch (Exception)
            {
                // An empty queue throws InvalidOperationException from Dequeue; this turns it into
                // null.
                return null;
            }
        }
    }
}
