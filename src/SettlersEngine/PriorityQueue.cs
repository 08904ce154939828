using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SettlersEngine
{
    /// <summary>
    /// A classic priority queue.  See http://en.wikipedia.org/wiki/Priority_queue
    /// It's based on a standard binary heap (HeapSort style).
    /// Items that are pushed onto the queue find their own way to their position in
    /// the queue by swapping with parent nodes until they reach an equilibrium.
    /// Items that are popped from the queue remove the item at the back of the queue
    /// which itself finds it's position in the queue by swapping with child items.
    /// </summary>
    /// <typeparam name="T">The type of item to queue up.</typeparam>
    class PriorityQueue<T> where T : IIndexedObject
    {
        /// <summary>
        /// Min-heap: the item the comparer ranks smallest sits at the head.
        /// </summary>
        protected System.Collections.Generic.IComparer<T> mComparer;
        public PriorityQueue()
        {
            // Comparer<T>.Default throws at compare time if T has no comparison.
            mComparer = System.Collections.Generic.Comparer<T>.Default;
        }

        /// <summary>
        /// The backend of the queue.
        /// </summary>
        protected List<T> InnerList = new List<T>();

        /// <summary>
        /// Used to initialize the queue with a custom comparer.
        /// </summary>
        /// <param name="comparer"></param>
        public PriorityQueue(IComparer<T> comparer)
        {
            mComparer = comparer;
        }

        /// <summary>
        /// Used to initialize the queue with a custom comparer and starting capacity.
        /// </summary>
        /// <param name="comparer"></param>
        /// <param name="capacity"></param>
        public PriorityQueue(IComparer<T> comparer, int capacity)
        {
            this.mComparer = comparer;
            // Only presizes the list. The queue stays empty.
            this.InnerList.Capacity = capacity;
        }

        /// <summary>
        /// Switches the elements in the heap.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        protected void SwitchElements(int i, int j)
        {
            var h = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = h;

            // Keeps each item's Index equal to its list position. Update relies on this.
            InnerList[i].Index = i;
            InnerList[j].Index = j;
        }

        /// <summary>
        /// Compares the elements at two positions in the heap.
        /// </summary>
        /// <param name="i">The first element's position in the heap.</param>
        /// <param name="j">The second element's position in the heap.</param>
        /// <returns>0 if the elements are equal (or at least consider equal).
        /// -1 if element i is smaller than element j.
        /// 1 if element i is larger than element j.</returns>
        protected virtual int OnCompare(int i, int j)
        {
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }

        /// <summary>
        /// Used for pushing an item onto the queue.
        /// </summary>
        /// <param name="item">The item to queue up.</param>
        /// <returns>The index of the item in the heap/queue.</returns>
        public int Push(T item)
        {
            int p = InnerList.Count, p2;
            item.Index = InnerList.Count;
            InnerList.Add(item);

            do
            {
                // if we reached root break
                if (p == 0)
                {
                    break;
                }

                // Parent of slot p. For example, p=5 and p=6 both give parent 2.
                p2 = (p - 1) / 2;
                
                // if no swap, we finish
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                else
                    break;

            } while (true);

            return p;

        }

        /// <summary>
        /// Removes an item from the queue.
        /// </summary>
        /// <returns></returns>
        public T Pop()
        {
            // Popping an empty queue throws from the List indexer.
            T result = InnerList[0];
            int p = 0;
            int p2, c1, c2;

            InnerList[0] = InnerList[InnerList.Count-1];
            InnerList[0].Index = 0;
            InnerList.RemoveAt(InnerList.Count-1);
            // Set after the move, so when the queue held a single item, that item's Index ends as
            // -1 and not 0.
            result.Index = -1;

            do
            {
                // Children of slot p. For example, p=2 gives 5 and 6.
                c1 = p*2 + 1;
                c2 = p*2 + 2;

                p2 = p;
                // Find the smallest node between p, c1 and c2.
                if ((InnerList.Count > c1) && OnCompare(p, c1) > 0)
                {
                    p = c1;
                }
                if ((InnerList.Count > c2) && OnCompare(p, c2) > 0)
                {
                    p = c2;
                }

                if(p == p2) break;

                SwitchElements(p, p2);

            } while(true);

            return result;
        }

        /// <summary>
        /// Call this method to change the priority of an item.
        /// Call this method on an item after you have changed its priority and it will be moved
        /// to the correct new place in the queue.
        /// Note that this method really only works with PriorityQueueB items, because they store
        /// their own position.
        /// </summary>
        public void Update(T item)
        {
            // The item must currently be in the queue. It moves by swaps with its parent or child
            // until its parent isn't larger and no child is smaller.
            int p2 = InnerList.Count;

            while ((item.Index - 1 >= 0) && 
                   (OnCompare((item.Index - 1) / 2, item.Index) > 0))
            {
                SwitchElements((item.Index - 1) / 2, item.Index);
            }

            while (true)
            {
                int c = item.Index * 2 + 1;
                if ((c + 1 < p2) && (OnCompare(c + 1, c) < 0)) c++;
                if ((c < p2) && (OnCompare(c, item.Index) < 0))
                    SwitchElements(c, item.Index);
                else
                    break;
            }
        }

        /// <summary>
        /// Returns the head of the queue, without removing it (use Pop() for that).
        /// </summary>
        /// <returns>The head of the queue.</returns>
        public T Peek()
        {
            if (InnerList.Count > 0)
            {
                return InnerList[0];
            }
            // An empty queue gives default(T), unlike Pop, which throws.
            return default(T);
        }

        /// <summary>
        /// Removes all objects from the queue.
        /// </summary>
        public void Clear()
        {
            // Removed items keep their last Index value.
            InnerList.Clear();
        }

        /// <summary>
        /// Gets the number of elements in the queue.
        /// </summary>
        public int Count
        {
            get { return InnerList.Count; }
        }
    }
}
