// Stands in for the camera SDK's LConv layer: the virtual camera's stream and its frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Dahua.LConv
{
    public delegate void GrabbingProc(ref CLC_Frame frame);

    /// <summary>
    /// One stream channel of a camera. Once started, a thread makes frames from the camera's current
    /// Width, Height and PixelFormat, one per AcquisitionFrameRate period, or one per TriggerSoftware
    /// with TriggerMode On, until AcquisitionMode or maxImages bounds the start. Frames go to the
    /// attached callbacks, else to a queue of the buffer count that getFrame reads.
    /// </summary>
    public class CLC_StreamSource : IDisposable
    {
        // The message-channel event each frame raises: its end of exposure.
        const ushort EventExposureEnd = 0x9001;

        readonly CLC_Camera m_camera;
        readonly uint m_channel;
        readonly Queue<CLC_Frame> m_queue = new Queue<CLC_Frame>();
        readonly Stopwatch m_clock = new Stopwatch();
        uint m_bufferCount = 8;
        GrabbingProc m_proc;
        Thread m_thread;
        ulong m_blockId;
        uint m_received, m_lost;
        double m_bytes;

        public CLC_StreamSource(CLC_Camera camera, uint channel)
        {
            m_camera = camera;
            m_channel = channel;
        }

        object Lock { get { return m_camera.Lock; } }

        public bool attachGrabbing(GrabbingProc proc)
        {
            lock (Lock)
            {
                m_proc += proc;
                return true;
            }
        }

        public bool detachGrabbing(GrabbingProc proc)
        {
            lock (Lock)
            {
                m_proc -= proc;
                return true;
            }
        }

        /// <summary>
        /// maxImages 0 leaves the count to AcquisitionMode: Continuous is unbounded, SingleFrame
        /// sends one frame, MultiFrame AcquisitionFrameCount.
        /// </summary>
        public bool startGrabbing(uint maxImages, GrabStrategyEnum strategy)
        {
            lock (Lock)
            {
                if (m_thread != null || !m_camera.Ready)
                {
                    return false;
                }
                string mode = (string)m_camera["AcquisitionMode"];
                long bound = mode == "SingleFrame" ? 1 : mode == "MultiFrame" ? (long)m_camera["AcquisitionFrameCount"] : 0;
                if (maxImages > 0 && (bound == 0 || maxImages < bound))
                {
                    bound = maxImages;
                }
                m_camera.Triggers = 0;
                m_clock.Start();
                m_thread = new Thread(() => Produce(bound)) { IsBackground = true };
                m_thread.Start();
                return true;
            }
        }

        public bool stopGrabbing()
        {
            Thread thread;
            lock (Lock)
            {
                thread = m_thread;
                if (thread == null)
                {
                    return false;
                }
                m_thread = null;
                m_clock.Stop();
                Monitor.PulseAll(Lock);
            }
            if (thread != Thread.CurrentThread)
            {
                thread.Join();
            }
            lock (Lock)
            {
                while (m_queue.Count > 0)
                {
                    m_queue.Dequeue().Dispose();
                }
            }
            return true;
        }

        void Produce(long bound)
        {
            Stopwatch pace = Stopwatch.StartNew();
            for (long n = 0; bound == 0 || n < bound; n++)
            {
                CLC_Frame frame;
                lock (Lock)
                {
                    while (m_thread == Thread.CurrentThread && m_camera.Ready)
                    {
                        if ((string)m_camera["TriggerMode"] == "On")
                        {
                            if (m_camera.Triggers > 0)
                            {
                                m_camera.Triggers--;
                                break;
                            }
                            Monitor.Wait(Lock);
                        }
                        else
                        {
                            double left = 1000 / (double)m_camera["AcquisitionFrameRate"] - pace.Elapsed.TotalMilliseconds;
                            if (left <= 0)
                            {
                                break;
                            }
                            Monitor.Wait(Lock, TimeSpan.FromMilliseconds(left));
                        }
                    }
                    if (m_thread != Thread.CurrentThread || !m_camera.Ready)
                    {
                        return;
                    }
                    pace.Restart();
                    frame = new CLC_Frame((uint)(long)m_camera["Width"], (uint)(long)m_camera["Height"], (string)m_camera["PixelFormat"], ++m_blockId);
                }
                Deliver(frame);
            }
        }

        void Deliver(CLC_Frame frame)
        {
            m_camera.RaiseMsgChannelArg(new SMsgChannelArg
            {
                eventID = EventExposureEnd, channelID = (ushort)m_channel, blockID = frame.getBlockId(), timeStamp = frame.getImageTimeStamp(),
                paramNames = new List<string> { "EventExposureEndFrameID", "EventExposureEndTimestamp" }
            });
            GrabbingProc proc;
            CLC_Frame dropped = null;
            lock (Lock)
            {
                m_received++;
                m_bytes += frame.getImageSize();
                proc = m_proc;
                if (proc == null)
                {
                    if (m_queue.Count >= m_bufferCount)
                    {
                        dropped = m_queue.Dequeue();
                        m_lost++;
                    }
                    m_queue.Enqueue(frame);
                    Monitor.PulseAll(Lock);
                }
            }
            // The callback owns the frame and disposes it.
            proc?.Invoke(ref frame);
            if (dropped != null)
            {
                m_camera.RaiseStreamArg(new SStreamArg
                {
                    blockID = dropped.getBlockId(), channel = m_channel, timestamp = dropped.getImageTimeStamp(),
                    eStreamEventStatus = StreamEventStatus.EN_EVENT_STATUS_LOST_FRAME
                });
                dropped.Dispose();
            }
        }

        /// <summary>
        /// Takes the oldest queued frame, waiting up to timeout ms for one.
        /// </summary>
        public bool getFrame(out CLC_Frame frame, uint timeout)
        {
            frame = null;
            Stopwatch waited = Stopwatch.StartNew();
            lock (Lock)
            {
                while (m_queue.Count == 0)
                {
                    double left = timeout - waited.Elapsed.TotalMilliseconds;
                    if (left <= 0)
                    {
                        return false;
                    }
                    Monitor.Wait(Lock, TimeSpan.FromMilliseconds(Math.Min(left, int.MaxValue)));
                }
                frame = m_queue.Dequeue();
                return true;
            }
        }

        /// <summary>
        /// How many frames the queue holds; a frame arriving at a full queue drops the oldest.
        /// </summary>
        public bool setBufferCount(uint count)
        {
            lock (Lock)
            {
                if (count == 0)
                {
                    return false;
                }
                m_bufferCount = count;
                return true;
            }
        }

        // The packet settings belong to GigE streams; the virtual link loses no packets, so there
        // is nothing more to set.
        public bool setInterPacketTimeout(uint timeout) { return m_camera.getType() == 0; }
        public bool setSingleResendMaxPacketNum(uint maxPacketNum) { return m_camera.getType() == 0; }
        public bool setMaxLostPacketNum(uint maxLostPacketNum) { return m_camera.getType() == 0; }

        /// <summary>
        /// Writes the statistics since the last reset in the camera type's layout (GigE, else U3V):
        /// frames received, frames dropped as lost blocks, frames per second and Mbit per second of
        /// grabbing time.
        /// </summary>
        public bool getStatisticsInfo(IntPtr info)
        {
            lock (Lock)
            {
                // Offsets of lostPacketBlock, imageReceived, fps and bandwidth, then the size.
                int[] at = m_camera.getType() == 0 ? new[] { 44, 84, 88, 96, 120 } : new[] { 4, 48, 56, 64, 104 };
                for (int i = 0; i < at[4]; i += 4)
                {
                    Marshal.WriteInt32(info, i, 0);
                }
                double seconds = m_clock.Elapsed.TotalSeconds;
                Marshal.WriteInt32(info, at[0], (int)m_lost);
                Marshal.WriteInt32(info, at[1], (int)m_received);
                Marshal.WriteInt64(info, at[2], BitConverter.DoubleToInt64Bits(seconds > 0 ? m_received / seconds : 0));
                Marshal.WriteInt64(info, at[3], BitConverter.DoubleToInt64Bits(seconds > 0 ? m_bytes * 8 / 1e6 / seconds : 0));
                return true;
            }
        }

        public bool resetStatisticsInfo()
        {
            lock (Lock)
            {
                m_received = 0;
                m_lost = 0;
                m_bytes = 0;
                bool running = m_clock.IsRunning;
                m_clock.Reset();
                if (running)
                {
                    m_clock.Start();
                }
                return true;
            }
        }

        public void Dispose()
        {
            stopGrabbing();
        }
    }

    /// <summary>
    /// One frame: its pixels in unmanaged memory until Dispose, and one chunk naming its block id and
    /// timestamp.
    /// </summary>
    public class CLC_Frame : IDisposable
    {
        const uint ChunkFrameInfo = 1;

        IntPtr m_image;
        readonly uint m_width, m_height, m_size;
        readonly GvspPixelFormatType m_format;
        readonly ulong m_blockId, m_timestamp;

        /// <summary>
        /// Mono8 pixels are x + 3y + blockId; the colour formats carry R = x + blockId, G = y +
        /// blockId, B = x + y + blockId, BayerRG8 one of them per pixel in RGGB order (all mod 256).
        /// </summary>
        internal unsafe CLC_Frame(uint width, uint height, string format, ulong blockId)
        {
            m_format = format == "BayerRG8" ? GvspPixelFormatType.gvspPixelBayRG8 : format == "RGB8" ? GvspPixelFormatType.gvspPixelRGB8
                : format == "BGR8" ? GvspPixelFormatType.gvspPixelBGR8 : GvspPixelFormatType.gvspPixelMono8;
            uint bpp = m_format == GvspPixelFormatType.gvspPixelRGB8 || m_format == GvspPixelFormatType.gvspPixelBGR8 ? 3u : 1u;
            m_width = width;
            m_height = height;
            m_size = width * height * bpp;
            m_blockId = blockId;
            m_timestamp = (ulong)(Stopwatch.GetTimestamp() * (1e9 / Stopwatch.Frequency));
            m_image = Marshal.AllocHGlobal((int)m_size);
            byte* p = (byte*)m_image;
            for (uint y = 0; y < height; y++)
            {
                for (uint x = 0; x < width; x++)
                {
                    byte r = (byte)(x + blockId), g = (byte)(y + blockId), b = (byte)(x + y + blockId);
                    uint i = (y * width + x) * bpp;
                    switch (m_format)
                    {
                        case GvspPixelFormatType.gvspPixelRGB8:
                            p[i] = r; p[i + 1] = g; p[i + 2] = b;
                            break;
                        case GvspPixelFormatType.gvspPixelBGR8:
                            p[i] = b; p[i + 1] = g; p[i + 2] = r;
                            break;
                        case GvspPixelFormatType.gvspPixelBayRG8:
                            p[i] = (x % 2 == 0) != (y % 2 == 0) ? g : y % 2 == 0 ? r : b;
                            break;
                        default:
                            p[i] = (byte)(x + 3 * y + blockId);
                            break;
                    }
                }
            }
        }

        public bool valid() { return m_image != IntPtr.Zero; }
        public IntPtr getImage() { return m_image; }
        public uint getImageSize() { return m_size; }
        public uint getImageWidth() { return m_width; }
        public uint getImageHeight() { return m_height; }
        public GvspPixelFormatType getImagePixelFormat() { return m_format; }
        public ulong getBlockId() { return m_blockId; }
        public ulong getImageTimeStamp() { return m_timestamp; }
        public uint getImagePaddingX() { return 0; }
        public uint getImagePaddingY() { return 0; }
        public uint getChunkCount() { return 1; }

        public unsafe bool getChunkDataByIndex(uint index, uint* chunkID, ref List<string> paramNames)
        {
            if (index != 0)
            {
                return false;
            }
            *chunkID = ChunkFrameInfo;
            paramNames = new List<string> { "ChunkBlockID=" + m_blockId, "ChunkTimestamp=" + m_timestamp };
            return true;
        }

        public void Dispose()
        {
            if (m_image != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_image);
                m_image = IntPtr.Zero;
            }
        }
    }
}
