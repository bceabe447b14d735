using System.Collections.Generic;
using System.Threading;



namespace ThridLibray
{
    /// <summary>
    /// 相机图片队列, 用于缓存相机从驱动读的图片，然后再处理队列数据
    /// </summary>
    class RawDataQueue
    {
        /// <summary>
        /// 为图片队列的操作增加互斥
        /// </summary>
        private Mutex mutex_ = new Mutex();

        /// <summary>
        /// 存储图片的队列
        /// </summary>
        private Queue<GrabbedRawData> queue_ = new Queue<GrabbedRawData>();

        /// <summary>
        /// 往队列存储图片并加锁互斥
        /// </summary>
        /// <param name="data"></param>
        public void Put(GrabbedRawData data)
        {
            // Put, Get and Clear all take the same mutex, so a grab thread and a processing thread
            // never touch the queue at the same time.
            mutex_.WaitOne();
            queue_.Enqueue(data);
            mutex_.ReleaseMutex();
        }

        /// <summary>
        /// 从图片队列读取数据
        /// </summary>
        /// <param name="data"></param>
        public void Get(out GrabbedRawData data)
        {
            mutex_.WaitOne();
            // Call this only when a frame is queued. Queue.Dequeue throws
            // InvalidOperationException on an empty queue; the mutex is released all the same.
            try
            {
                data = queue_.Dequeue();
            }
            finally
            {
                mutex_.ReleaseMutex();
            }
        }

        /// <summary>
        /// 清楚队列存储的数据
        /// </summary>
        public void Clear()
        {
            mutex_.WaitOne();
            queue_.Clear();
            mutex_.ReleaseMutex();
        }
    }

}
