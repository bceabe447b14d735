using System;
using System.Collections.Generic;
using System.Threading;

using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Event payload for one grabbed image; IsClone is set on the instance that was cloned, not on
    /// the copy returned.
    /// </summary>
    public class GrabbedEventArgs : EventArgs, IGrabbedEventArg
    {
        private GrabbedRawData grabResult = null;
        private bool isClone = false;
        public virtual IGrabbedRawData GrabResult { get { return grabResult; } }
        public virtual bool IsClone { get { return isClone; } }
        internal GrabbedEventArgs(GrabbedRawData data)
        {
            grabResult = data;
        }
        public virtual IGrabbedEventArg Clone()
        {
            isClone = true;
            return new GrabbedEventArgs(grabResult.Clone() as GrabbedRawData);
        }
    }
    /// <summary>
    /// Queues frames from the caller and raises ImageGrabbed for each one on a dedicated worker
    /// thread.
    /// </summary>
    internal class GrabbingThread : IGrabbingThread
    {
        public virtual bool IsStart { get { return grabbingStart; } }

        public event EventHandler<GrabbedEventArgs> ImageGrabbed;

        #region grab thread
        private RawDataQueue grabbingQueue = new RawDataQueue();
        private Condition grabbingCondition = new Condition();
        private bool grabbingLooping = true;
        private bool grabbingStart = false;
        private Thread grabbingThread = null;
        public virtual void Start()
        {
            if (!grabbingStart)
            {
                // The last worker may still be in a handler after Stop; it is waited for, so two
                // workers never run at once, and a fresh condition drops the exit signal or the
                // notifications for frames it cleared that the last run may have left.
                if (grabbingThread != null && grabbingThread != Thread.CurrentThread)
                    grabbingThread.Join();
                grabbingCondition = new Condition();
                grabbingThread = new Thread(OnGrabbing);
                grabbingLooping = true;
                grabbingThread.Start();
                grabbingStart = true;
            }
        }
        public virtual void Stop()
        {
            if (grabbingStart)
            {
                grabbingLooping = false;
                grabbingCondition.Release();
                // Waits at most 100 ms; if the worker has not exited, the thread is still marked
                // stopped, and a following Start waits for it.
                grabbingThread.Join(100);

                grabbingStart = false;
            }
        }
        /// <summary>
        /// The frame's pixels are copied into the queued data, so the handler may run after the
        /// frame is disposed.
        /// </summary>
        public virtual unsafe void Schedule(ref CLC_Frame frame)
        {
            //chunk data
            ChunkData oChunkData = new ChunkData();
            UInt32 chunkDataCount = frame.getChunkCount();
            {
                UInt32 nChunkID = 0;
                for (UInt32 i = 0; i < chunkDataCount; i++)
                {
                    List<string> paramNames = new List<string>();
                    frame.getChunkDataByIndex(i, &nChunkID, ref paramNames);
                    oChunkData.SetChunkData(i, nChunkID, paramNames);
                }
            }

            byte[] pixels = new byte[frame.getImageSize()];
            System.Runtime.InteropServices.Marshal.Copy(frame.getImage(), pixels, 0, pixels.Length);
            GrabbedRawData GrabResult = new GrabbedRawData(
                    pixels,
                    Convert.ToInt32(frame.getImageWidth()),
                    Convert.ToInt32(frame.getImageHeight()),
                    frame.getImagePixelFormat(),
                    Convert.ToInt64(frame.getBlockId()),
                    Convert.ToInt64(frame.getImageTimeStamp()),
                    frame.getImagePaddingX(),
                    frame.getImagePaddingY(),
                    oChunkData
                    );

            grabbingQueue.Put(GrabResult);
            // One notify per queued item pairs each wait in OnGrabbing with one Get.
            grabbingCondition.NotifyOne();
        }
        private void OnGrabbing()
        {
            // The loop ends when Stop clears the flag and releases the condition, or when Wait
            // returns non-zero.
            while (grabbingLooping && grabbingCondition.Wait() == 0)
            {
                GrabbedRawData GrabResult = null;
                grabbingQueue.Get(out GrabResult);
                if (ImageGrabbed != null)
                {
                    // Handlers run on the worker thread with a null sender.
                    ImageGrabbed(null, new GrabbedEventArgs(GrabResult));
                }
                Thread.Sleep(1);
            }

            // Items still queued at shutdown are dropped without being raised.
            grabbingQueue.Clear();
        }
        #endregion

        public virtual void Dispose()
        {
            if (IsStart)
            {
                Stop();
            }
        }
    }
}
