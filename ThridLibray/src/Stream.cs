/*
 * Wraps a CLC_StreamSource bound to one camera and turns its frames into managed image objects,
 * either on demand or through callbacks. Start picks one of three delivery modes: SDK callbacks
 * into onGrabbing, SDK callbacks forwarded through a GrabbingThread queue, or no callback so the
 * caller polls WaitForOneShot or WaitForOneFrame. onGrabbing sends each frame to a native function
 * pointer registered with AddGrabbedHandler if one is set, else to the cache thread, else to the
 * ImageGrabbed event. Mono8 frames are rotated when SetImageRotate has set an angle above
 * rotation0Degrees. The mode flags set at start are read by Stop to decide whether to detach the
 * callback, and Dispose stops everything before releasing the source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Dahua.LConv;
namespace ThridLibray
{
    /// <summary>
    /// One instance owns one CLC_StreamSource on channel 0 of the camera passed in; Dispose stops
    /// grabbing, stops the cache thread and releases that source.
    /// </summary>
    class Stream : IStream, IDisposable
    {
        /// <summary>
        /// 取流对象
        /// </summary>
        private CLC_StreamSource m_grabbSource = null;

        /// <summary>
        /// 图像旋转角度
        /// </summary>
        private ImageRotateEnum m_RotationAngle;

        /// <summary>
        /// 表示拉流是否开始。
        /// </summary>
        private bool m_grabbStart = false;

        /// <summary>
        /// 表示是否使用内部线程进行拉流。
        /// </summary>
        private bool m_UsingCacheThread = false;

        /// <summary>
        /// 回调线程
        /// </summary>
        private GrabbingThread m_grabbThread = null;
        
        // 相机类型
        private int m_nCameraType = 0xff;

        // 取流方式
        private bool m_UsingLoopThreadHandle = true;

        // 是否开始采集
        public virtual bool IsStart
        {
            get
            {
                // Set only after startGrabbing succeeds and cleared only after stopGrabbing
                // succeeds, so a failed stop leaves it true.
                return m_grabbStart;
            }
        }

        //帧数据接收事件
        public event EventHandler<EventArgs> GrabStarted;

        //帧数据停止接收事件
        public event EventHandler<EventArgs> GrabStoped;

        //帧数据通知回调事件
        public event EventHandler<GrabbedEventArgs> ImageGrabbed;

        //自定义回调线程
        public virtual IGrabbingThread GrabbingThread
        {
            get
            {
                // Stays null until the first start in ProvidedByGrabberCache mode creates the
                // thread; it is then kept and reused by later cache-mode starts.
                return m_grabbThread;
            }
        }

        //实现帧数据回调接口。
        private GrabbedDelegate m_ImageGrabDelegate = null;   // 回调事件

        //回调用户数据
        private IntPtr m_pUnmanagedParam = IntPtr.Zero;   // 回调事件参数

        // 流统计信息
        private StreamStatisticsInfo m_oStreamStatsInfo = new StreamStatisticsInfo();

        // Gige流统计信息
        private ST_GIGEStreamStatisticsInfo m_oGigeInfo = new ST_GIGEStreamStatisticsInfo();
        
        // U3V流统计信息
        private ST_U3VStreamStatisticsInfo m_oU3VInfo = new ST_U3VStreamStatisticsInfo();

        // PCIE流统计信息
        private ST_PCIEStreamStatisticsInfo m_oPCIEInfo = new ST_PCIEStreamStatisticsInfo();

        /// 实例化并绑定相机对象。<br />
        ///<br />
        /// [I] Camera      相机对象。<br />
        public Stream(CLC_Camera camera)
        {
            // Channel 0 of the camera is the stream this object reads.
            m_grabbSource = new CLC_StreamSource(camera, 0);
            // The camera type is read once here; getStatisticsInfo uses it to pick which native
            // statistics struct layout to read.
            m_nCameraType = camera.getType();
        }

        /// 开始拉流 自定义回调线程抓图。
        ///<br />
        /// [I] MaximumImaged   本次抓图数量，0表示连续抓取 <br />
        /// [I] Strategy        拉流缓存策略。<br />
        private bool GrabbedByCache(long maxImaged, GrabStrategyEnum strategy)
        {
            // The cache thread is created lazily and reused across starts.
            if (m_grabbThread == null)
            {
                m_grabbThread = new GrabbingThread();
            }
            // The thread is started and subscribed only when it is not already running, so a
            // restart while it still runs adds no second OnImageGrabbed handler.
            if (!m_grabbThread.IsStart)
            {  
                // 启动回调线程
                m_grabbThread.Start();

                // Frames the thread dequeues come back through OnImageGrabbed, which re-raises
                // them as this object's ImageGrabbed.
                m_grabbThread.ImageGrabbed += OnImageGrabbed;
            }

            // Set before startGrabbing so the flag is already true for any onGrabbing call made
            // once the stream runs; it stays true even if the start fails.
            m_UsingCacheThread = true;

            // 绑定用户回调到SDK内部，此接口需放置在START执行之前
            m_grabbSource.attachGrabbing(onGrabbing);

            // Convert.ToUInt32 throws OverflowException for a negative count before the SDK is
            // called; on a false result m_grabbStart stays false and no GrabStarted is raised.
            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImaged), strategy))
            {
                // Marks that onGrabbing is attached, so Stop knows to detach it.
                m_UsingLoopThreadHandle = true;
                m_grabbStart = true;
                // GrabStarted is raised synchronously on the caller's thread, and only after a
                // successful start.
                if (GrabStarted != null)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }

            return false;
        }

        /// 开始拉流 SDK内部线程自动回调取图
        ///<br />
        /// [I] MaximumImaged   本次抓图数量，0表示连续抓取 <br />
        /// [I] Strategy        拉流缓存策略。<br />
        private bool GrabbedByLoopThread(long maxImaged, GrabStrategyEnum strategy)
        {
            m_grabbSource.attachGrabbing(onGrabbing);

            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImaged), strategy))
            {
                m_UsingLoopThreadHandle = true;
                // Clearing this makes onGrabbing skip the cache-thread branch, even if a
                // GrabbingThread remains from an earlier cache-mode start.
                m_UsingCacheThread = false;

                m_grabbStart = true;
                if (GrabStarted != null)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }

            return false;
        }

        /// 开始拉流 默认方式调用
        ///<br />
        /// [I] MaximumImaged   本次抓图数量，0表示连续抓取 <br />
        /// [I] Strategy        拉流缓存策略。<br />
        private bool GrabbedByUser(long maxImaged, GrabStrategyEnum strategy)
        {
            // No callback is attached in this mode, so frames stay with the SDK until
            // WaitForOneShot or WaitForOneFrame pulls them.
            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImaged), strategy))
            {
                // False tells Stop there is no callback to detach.
                m_UsingLoopThreadHandle = false;
                m_UsingCacheThread = false;

                m_grabbStart = true;
                if (GrabStarted != null)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }

            return false;
        }

        /// 开始拉流。默认方式
        ///<br />
        public virtual bool Start()
        {
            // Defaults are 0 images (continuous), the sequential strategy and SDK-driven
            // callbacks.
            return Start(0, GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByStreamGrabber);
        }

        /// 开始拉流 默认方式调用
        ///<br />
        /// [I] MaximumImaged   本次抓图数量，0表示连续抓取 <br />
        public virtual bool Start(long maxImages)
        {
            return Start(maxImages, GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByStreamGrabber);
        }

        /// 开始拉流 默认方式调用
        ///<br />
        /// [I] Strategy        拉流缓存策略。<br />
        /// [I] GrabLoopType    拉流触发类型。<br />
        public virtual bool Start(GrabStrategyEnum strategy, GrabLoop grabLoopType)
        {
            return Start(0, strategy, grabLoopType);
        }

        /// 开始拉流 默认方式调用
        ///<br />
        /// [I] MaximumImaged   本次抓图数量，0表示连续抓取 <br />
        /// [I] Strategy        拉流缓存策略。<br />
        /// [I] GrabLoopType    拉流触发类型。<br />
        public virtual bool Start(long maxImages, GrabStrategyEnum strategy, GrabLoop grabLoopType)
        {
            // A second start while running fails without touching the SDK or the mode flags; Stop
            // must be called first.
            if (m_grabbStart)
            {
                return false;
            }

            // Each mode sets m_UsingLoopThreadHandle and m_UsingCacheThread, which Stop and
            // onGrabbing read later.
            switch (grabLoopType)
            {
                case GrabLoop.ProvidedByStreamGrabber:
                    return GrabbedByLoopThread(maxImages, strategy);

                case GrabLoop.ProvidedByUser:
                    return GrabbedByUser(maxImages, strategy);

                case GrabLoop.ProvidedByGrabberCache:
                    return GrabbedByCache(maxImages, strategy);
                // An unknown GrabLoop value leaves the stream stopped.
                default:
                    return false;
            }
        }

        /// 开始拉流 默认方式调用
        ///<br />
        /// [I] GrabLoopType        拉流触发类型。<br />
        public virtual bool Start(GrabLoop grabLoopType)
        {
            return Start(0, GrabStrategyEnum.grabStrartegySequential, grabLoopType);
        }

        /// 拉取一张帧数据的裸数据对象。<br />
        ///<br />
        /// [O] Data                帧数据对象。 <br />
        /// [I] TimeoutMs           拉取帧超时时间，单位ms。<br />
        ///<param name="timeoutMs">单位为ms。</param>
        ///<param name="data">返回接收图像的数据队里</param>
        public virtual bool WaitForOneFrame(out IFrameRawData data, int timeoutMs)
        {
            // data is null on every false return.
            data = null;
            // Returns false at once when not started, without waiting for the timeout.
            if (!m_grabbStart)
            {
                return false;
            }

            //拉取图片
            CLC_Frame frame = null;
            // timeoutMs is cast to uint unchecked, so -1 becomes 4294967295 ms.
            if (!m_grabbSource.getFrame(out frame, (uint)timeoutMs))
            {
                return false;
            }
            if (frame == null)
            {
                return false;
            }

            // An invalid frame is released here because no caller will receive it.
            if (!frame.valid())
            {
                frame.Dispose();
                return false;
            }

            // The valid frame is handed to FrameRawData instead of being disposed here, so its
            // lifetime follows that object.
            data = new FrameRawData(frame);

            return true;
        }
        /// <summary>
        /// Rotates a one-byte-per-pixel image held in a managed array into a new array;
        /// dstRaw_Height and dstRaw_Width receive the output size, swapped for 90 and 270 degrees.
        /// </summary>
        public virtual byte[] imageRotate(ImageRotateEnum m_RotationAngle, int srcRaw_Height, int srcRaw_Width, int srcImageSize, byte[] srcFrame, out int dstRaw_Height, out int dstRaw_Width)
        {
            // The output holds the height rounded up to a multiple of 4 times the bytes per row:
            // height 6, width 10 and size 60 give (6+3)/4*4 = 8 rows of 10 bytes, 80 bytes; a
            // height of 0 throws DivideByZeroException.
            int dstFrameSize = (srcRaw_Height + 3) / 4 * 4 * (srcImageSize / srcRaw_Height);
            byte[] dstFrame = new byte[dstFrameSize];
            unsafe
            {
                switch(m_RotationAngle){
                    case ImageRotateEnum.rotation90Degrees:
                        dstRaw_Height = srcRaw_Width;
                        dstRaw_Width = srcRaw_Height;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for (int j = 0; j < srcRaw_Width; j ++)
                            {
                                // Row i, column j goes to row j, column H-1-i of an image H pixels
                                // wide, a clockwise turn; with H=2, W=3 the source pixel (1,0)
                                // lands at index 0, the new top-left.
                                dstFrame[j * srcRaw_Height + srcRaw_Height - 1 - i]
                                    = srcFrame[i * srcRaw_Width + j];
                            }
                        }
                        break;
                    case ImageRotateEnum.rotation180Degrees:
                        dstRaw_Height = srcRaw_Height;
                        dstRaw_Width = srcRaw_Width;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for (int j = 0; j < srcRaw_Width; j ++)
                            {
                                // Row i, column j goes to index (H-i)*W-j-1, counting back from
                                // the end; with H=2, W=3 pixel (0,0) goes to 5 and (1,2) to 0.
                                dstFrame[(srcRaw_Height - i) * srcRaw_Width - j - 1]
                                    = srcFrame[i * srcRaw_Width + j];
                            }
                        }
                        break;
                    case ImageRotateEnum.rotation270Degrees:
                        dstRaw_Height = srcRaw_Width;
                        dstRaw_Width = srcRaw_Height;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for (int j = 0; j < srcRaw_Width; j ++)
                            {
                                // Row i, column j goes to row W-1-j, column i, a counterclockwise
                                // turn; with H=2, W=3 source (0,0) lands at (3-1)*2 = 4, the new
                                // bottom-left.
                                dstFrame[(srcRaw_Width - 1 - j) * srcRaw_Height + i]
                                    = srcFrame[i * srcRaw_Width + j];
                            }
                        }
                        break;
                    default:
                        // Any other angle, including rotation0Degrees, returns the zero-filled
                        // array with both output sizes 0.
                        dstRaw_Height = 0;
                        dstRaw_Width = 0;
                        break;
                }


            }
            return dstFrame;
        }

        /// 拉取一张图片的裸数据对象。<br />
        ///<br />
        /// [O] Data                图片裸数据对象。 <br />
        /// [I] TimeoutMs           拉取图片超时时间，单位ms。<br />
        public virtual bool WaitForOneShot(out IGrabbedRawData data, int timeoutMs)
        {
            data = null;
            if (!m_grabbStart)
            {
                return false;
            }

            //拉取图片
            CLC_Frame frame = null;
            // Frame acquisition and validity checks match WaitForOneFrame, but here the pixels are
            // copied out and the frame is released before returning.
            if (!m_grabbSource.getFrame(out frame, (uint)timeoutMs))
            {
                return false;
            }
            if (frame == null)
            {
                return false;
            }

            if (!frame.valid())
            {
                frame.Dispose();
                return false;
            }

            // getImageSize bytes are copied from the native image into a managed array, so the
            // returned data no longer refers to the frame's memory.
            int imageSize = (int)frame.getImageSize();
            byte[] frameData = new byte[imageSize];
            System.Runtime.InteropServices.Marshal.Copy(frame.getImage(), frameData, 0, imageSize);

            ChunkData chunkdata = new ChunkData();
            // get chunkdata
            uint chunkCount = frame.getChunkCount();
            // chunkId is the single out target reused for every index; its value is passed to
            // SetChunkData right after each call.
            uint chunkId = 0;
            // Each chunk index fills a chunk id and a fresh string list, which are stored in
            // chunkdata under the same index.
            for (uint i = 0; i < chunkCount; i++)
            {
                List<string> chunk = new List<string>();
                unsafe
                {
                    frame.getChunkDataByIndex(i, &chunkId, ref chunk);
                    chunkdata.SetChunkData(i, chunkId, chunk);
                }
            }

            GvspPixelFormatType ePixFmt = frame.getImagePixelFormat();
            // Rotation applies only when an angle above rotation0Degrees is set and the frame is
            // Mono8; every other format is returned unrotated.
            if (m_RotationAngle > ImageRotateEnum.rotation0Degrees && ePixFmt == GvspPixelFormatType.gvspPixelMono8)
            {
                try {
                    int dstRaw_Height = 0;
                    int dstRaw_Width = 0;
                    // Convert.ToInt32 throws OverflowException for a value above int.MaxValue, and
                    // like any exception in this block it ends in the catch below.
                    int srcRaw_Height = Convert.ToInt32(frame.getImageHeight());
                    int srcRaw_Width = Convert.ToInt32(frame.getImageWidth());
                    int srcImageSize = Convert.ToInt32(frame.getImageSize());
                    
                    byte[] dstFrame = imageRotate(m_RotationAngle, srcRaw_Height, srcRaw_Width, srcImageSize, frameData, out dstRaw_Height, out dstRaw_Width);
                    // The width and height passed here are the rotated ones, swapped relative to
                    // the frame for 90 and 270 degrees.
                    data = new GrabbedRawData(dstFrame, dstRaw_Width, dstRaw_Height, ePixFmt, Convert.ToInt64(frame.getBlockId()),
                       Convert.ToInt64(frame.getImageTimeStamp()), frame.getImagePaddingX(), frame.getImagePaddingY(), chunkdata);    
                } catch (Exception) {
                    
                }
            }
            else {
                data = new GrabbedRawData(frameData, Convert.ToInt32(frame.getImageWidth()), Convert.ToInt32(frame.getImageHeight()), ePixFmt, Convert.ToInt64(frame.getBlockId()),
                    Convert.ToInt64(frame.getImageTimeStamp()), frame.getImagePaddingX(), frame.getImagePaddingY(), chunkdata);
            }
            
            // The frame is released on every path that reaches here, rotated or not.
            frame.Dispose();
            // A full garbage collection is forced after every shot.
            System.GC.Collect();

            return true;
        }

        /// 停止拉流。<br />
        ///<br />
        public virtual bool Stop()
        {
            // Stop does nothing and returns false when not started.
            if (m_grabbStart)
            {
                // Only modes that attached onGrabbing detach it; the user-loop mode never attached
                // one.
                if (m_UsingLoopThreadHandle == true)
                {
                    m_grabbSource.detachGrabbing(onGrabbing);
                }

                // If stopGrabbing fails, the flags stay set, so the stream still counts as started
                // and Stop can be called again.
                if (m_grabbSource.stopGrabbing())
                {
                    m_grabbStart = false;
                    // Clearing the mode flags leaves the cache thread itself running; only Dispose
                    // stops it.
                    m_UsingCacheThread = false;
                    m_UsingLoopThreadHandle = false;

                    if (GrabStoped != null)
                    {
                        GrabStoped(this, EventArgs.Empty);
                    }

                    return true;
                }
            }

            return false;
        }

        /// 添加帧数据回调函数
        ///<br />
        public virtual void AddGrabbedHandler(IntPtr pHandle, IntPtr pParam)
        {
            // pHandle must point to a native function matching GrabbedDelegate;
            // Marshal.GetDelegateForFunctionPointer throws ArgumentNullException for IntPtr.Zero,
            // and the catch reports it and returns without changing the stored handler or
            // parameter.
            try
            {
                //获取用户图片回调 
                GrabbedDelegate grabDele = Marshal.GetDelegateForFunctionPointer(pHandle,
                                                        typeof(GrabbedDelegate)) as GrabbedDelegate;
                if (grabDele != null)
                {
                    // Once set, onGrabbing sends every frame to this handler and skips both the
                    // cache thread and ImageGrabbed.
                    m_ImageGrabDelegate = grabDele.Invoke;
                }


                //获取用户数据地址
                m_pUnmanagedParam = pParam;
            }
            catch (System.Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
                return;
            }
        }

        /// <summary>
        /// Rotates an image in native memory into a new AllocHGlobal buffer of dstImageSize bytes;
        /// the caller owns the returned pointer and must release it with Marshal.FreeHGlobal, as
        /// onGrabbing does in its finally block.
        /// </summary>
        public virtual IntPtr imageRotate(ImageRotateEnum m_RotationAngle, int dstImageSize, int srcRaw_Height, int srcRaw_Width, IntPtr srcFrame, out int dstRaw_Height, out int dstRaw_Width)
        {
            //  malloc
            IntPtr dstFrame = System.Runtime.InteropServices.Marshal.AllocHGlobal(dstImageSize);

            unsafe
            {

                // Raw pointers have no bounds checks, so dstImageSize must cover
                // srcRaw_Height*srcRaw_Width bytes and srcFrame must hold at least that many.
                byte* pDst = (byte*)dstFrame;
                byte* pSrc = (byte*)srcFrame;

                switch (m_RotationAngle)
                {
                    case ImageRotateEnum.rotation90Degrees:
                        dstRaw_Height = srcRaw_Width;
                        dstRaw_Width = srcRaw_Height;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for(int j = 0; j< srcRaw_Width; j++)
                            {
                                // Offsets are widened to long so row times width cannot overflow
                                // int on large images; the index mappings are the same as in the
                                // managed-array overload.
                                pDst[srcRaw_Height - 1 - i + (long)j * srcRaw_Height] = pSrc[j + (long)i * srcRaw_Width];
                            }
                        }
                        break;
                    case ImageRotateEnum.rotation180Degrees:
                        dstRaw_Height = srcRaw_Height;
                        dstRaw_Width = srcRaw_Width;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for(int j = 0; j< srcRaw_Width; j++)
                            {
                                pDst[(long)(srcRaw_Height - i) * srcRaw_Width - j - 1] = pSrc[(long)i * srcRaw_Width + j];
                            }
                        }
                        break;
                    case ImageRotateEnum.rotation270Degrees:
                        dstRaw_Height = srcRaw_Width;
                        dstRaw_Width = srcRaw_Height;
                        for (int i = 0; i < srcRaw_Height; i++)
                        {
                            for(int j = 0; j< srcRaw_Width; j++)
                            {
                                pDst[(long)(srcRaw_Width - 1 - j) * srcRaw_Height + i] = pSrc[(long)i * srcRaw_Width + j];
                            }
                        }
                        break;
                    default:
                        // For other angles the buffer is still allocated and returned
                        // uninitialized with both sizes 0, so it must be freed all the same.
                        dstRaw_Height = 0;
                        dstRaw_Width = 0;
                        break;
                }


            }
            return dstFrame;
        }
        /// <summary>
        /// 帧数据回调处理。
        /// 
        /// 此线程不可处放置图形用户界面操作。
        /// 如果在ImageGrabbedproc中进行图形用户界面操作，会影响图像的接收效率
        /// </summary>
        /// <param name="frame">Frame</param>
        private unsafe void onGrabbing(ref CLC_Frame frame)
        {
            
            // Runs for each frame the SDK delivers in the callback modes; one of three targets
            // receives the frame, checked in order: native handler, cache thread, then the
            // ImageGrabbed event, and with none present the frame is only released.
            try
            {
                //触发用户图片回调函数
                if (m_ImageGrabDelegate != null)
                {   
                    // The native handler gets the frame's own image pointer, and the frame is
                    // disposed in the finally as soon as the handler returns.
                    m_ImageGrabDelegate(m_pUnmanagedParam, frame.getImage(), (int)frame.getImageSize(), (int)frame.getImageWidth(), (int)frame.getImageHeight());
                }
                else if (m_UsingCacheThread && m_grabbThread != null)
                {
                    // 将匹配的到帧数据副本置入回调线程队列,回调线程网队列中取图返回实例
                    m_grabbThread.Schedule(ref frame);
                }
                else if (ImageGrabbed != null)
                {
                    // The chunk list is rebuilt from the frame for each event, the same way
                    // WaitForOneShot does it.
                    ChunkData chunkdata = new ChunkData();
                    // get chunkdata
                    uint chunkCount = frame.getChunkCount();
                    uint chunkId = 0;
                    for (uint i = 0; i < chunkCount; i++)
                    {
                        List<string> chunk = new List<string>(); 
                        frame.getChunkDataByIndex(i, &chunkId, ref chunk);
                        chunkdata.SetChunkData(i, chunkId, chunk);
                    }

                    // 构造用户回调事件
                    IntPtr pData = IntPtr.Zero;
                    GvspPixelFormatType ePixFmt = frame.getImagePixelFormat();
                    // Same rotation condition as WaitForOneShot: an angle above rotation0Degrees
                    // and a Mono8 frame.
                    if (m_RotationAngle > ImageRotateEnum.rotation0Degrees && ePixFmt == GvspPixelFormatType.gvspPixelMono8)
                    {
                        // Any exception on the rotated path, including one thrown by an
                        // ImageGrabbed handler, is shown through Catcher, as on the other paths.
                        try
                        {
                            int dstRaw_Height = 0;
                            int dstRaw_Width = 0;
                            int srcRaw_Height = Convert.ToInt32(frame.getImageHeight());
                            int srcRaw_Width = Convert.ToInt32(frame.getImageWidth());
                            int srcImageSize = Convert.ToInt32(frame.getImageSize());
                            // Same padded size rule as the managed imageRotate: height 6 and size
                            // 60 give 8 rows of 10 bytes, 80 bytes.
                            int dstImageSize = (srcRaw_Height + 3) / 4 * 4 * (srcImageSize / srcRaw_Height);
                            try
                            {
                                // If imageRotate throws before returning, pData is still
                                // IntPtr.Zero, and FreeHGlobal on a null pointer does nothing.
                                pData = imageRotate(m_RotationAngle, dstImageSize, srcRaw_Height, srcRaw_Width, frame.getImage(), out dstRaw_Height, out dstRaw_Width);
                                // ImageGrabbed handlers run synchronously on this thread, and the
                                // rotated buffer is freed in the finally as soon as they return.
                                ImageGrabbed(this, new GrabbedEventArgs(new GrabbedRawData(pData, dstImageSize, dstRaw_Width, dstRaw_Height, ePixFmt, Convert.ToInt64(frame.getBlockId()),
                               Convert.ToInt64(frame.getImageTimeStamp()), frame.getImagePaddingX(), frame.getImagePaddingY(), chunkdata)));

                            }
                            finally
                            {
                                System.Runtime.InteropServices.Marshal.FreeHGlobal(pData);

                            }
                        }
                        catch (Exception ex)
                        {
                            ThridLibray.Catcher.Show(ex);
                        }
                    }
                    else
                    {
                        // The unrotated event is built on the frame's own image pointer, and the
                        // frame is disposed in the finally once the handlers return.
                        ImageGrabbed(this, new GrabbedEventArgs(new GrabbedRawData(frame.getImage(), Convert.ToInt32(frame.getImageSize()), Convert.ToInt32(frame.getImageWidth()), Convert.ToInt32(frame.getImageHeight()), ePixFmt, Convert.ToInt64(frame.getBlockId()),
                               Convert.ToInt64(frame.getImageTimeStamp()), frame.getImagePaddingX(), frame.getImagePaddingY(), chunkdata)));
                    }
                }
            }
            catch (System.Exception ex)
            {
                ThridLibray.Catcher.Show(ex);
            }
            finally
            {
                // The frame is disposed whichever branch ran or threw.
                frame.Dispose();
            }
            // The forced collection sits outside the try, so it also runs after a caught
            // exception.
            System.GC.Collect();
        }

        /// <summary>
        /// 转发自定义取图接口
        /// </summary>
        private void OnImageGrabbed(object sender, GrabbedEventArgs e)
        {
            // Re-raises the event with this Stream as sender, so handlers see the same sender in
            // every callback mode.
            if (ImageGrabbed != null)
            {
                ImageGrabbed(this, e);
            }
        }

        /// <summary>
        /// 设置拉流缓存节点的大小，单位：帧
        /// </summary>
        public virtual bool SetBufferCount(int nCount)
        {
            // Returns false once Dispose has released the source; a negative nCount makes
            // Convert.ToUInt32 throw OverflowException, which is not caught here.
            if (m_grabbSource != null)
            {
                return m_grabbSource.setBufferCount(Convert.ToUInt32(nCount));
            }

            return false;
        }

        /// <summary>
        /// Follows the same pattern as SetBufferCount: the value is forwarded to the source as
        /// uint, and false is returned after Dispose.
        /// </summary>
        public virtual bool setInterPacketTimeout(int nTimeout)
        {
            if (m_grabbSource != null)
            {
                return m_grabbSource.setInterPacketTimeout(Convert.ToUInt32(nTimeout));
            }

            return false;
        }

        public virtual bool setSingleResendMaxPacketNum(int nMaxPacketNum)
        {
            if (m_grabbSource != null)
            {
                return m_grabbSource.setSingleResendMaxPacketNum(Convert.ToUInt32(nMaxPacketNum));
            }

            return false;
        }

        public virtual bool setMaxLostPacketNum(int nMaxLostPacketNum)
        {
            if (m_grabbSource != null)
            {
                return m_grabbSource.setMaxLostPacketNum(Convert.ToUInt32(nMaxLostPacketNum));
            }

            return false;
        }

        /// <summary>
        /// 获取流通道统计信息
        /// </summary>
        public virtual IStreamStatisticsInfo getStatisticsInfo()
        {
            // Returns the same StreamStatisticsInfo instance on every call, overwritten in place;
            // if the SDK call fails or the camera type is not 0, 1 or 3, it keeps the values it
            // held before, zeros if it was never filled.
            if (m_grabbSource != null)
            {
                IntPtr pSinfo = IntPtr.Zero;

                if (m_nCameraType == 0)  //Gige
                {
                    // The unmanaged buffer is sized by Marshal.SizeOf of the struct for the camera
                    // type, filled by the SDK and then copied out with PtrToStructure.
                    pSinfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(m_oGigeInfo));
                    if (m_grabbSource.getStatisticsInfo(pSinfo))
                    {
                        m_oGigeInfo = (ST_GIGEStreamStatisticsInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(pSinfo, typeof(ST_GIGEStreamStatisticsInfo));
                        // Only five counters are carried into the shared result; the other fields
                        // stay in m_oGigeInfo.
                        m_oStreamStatsInfo.ImageReceived = m_oGigeInfo.imageReceived;
                        m_oStreamStatsInfo.Bandwidth = m_oGigeInfo.bandwidth;
                        m_oStreamStatsInfo.Fps = m_oGigeInfo.fps;
                        m_oStreamStatsInfo.LostPacketBlock = m_oGigeInfo.lostPacketBlock;
                        m_oStreamStatsInfo.ImageError = m_oGigeInfo.imageError;
                    }
                }
                else if (m_nCameraType == 1)  // U3V
                {
                    pSinfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(m_oU3VInfo));
                    if (m_grabbSource.getStatisticsInfo(pSinfo))
                    {
                        m_oU3VInfo = (ST_U3VStreamStatisticsInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(pSinfo, typeof(ST_U3VStreamStatisticsInfo));
                        m_oStreamStatsInfo.ImageReceived = m_oU3VInfo.imageReceived;
                        m_oStreamStatsInfo.Bandwidth = m_oU3VInfo.bandwidth;
                        m_oStreamStatsInfo.Fps = m_oU3VInfo.fps;
                        m_oStreamStatsInfo.LostPacketBlock = m_oU3VInfo.lostPacketBlock;
                        m_oStreamStatsInfo.ImageError = m_oU3VInfo.imageError;
                    }
                }
                else if (m_nCameraType == 3)  // PCIE
                {
                    pSinfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(m_oPCIEInfo));
                    if (m_grabbSource.getStatisticsInfo(pSinfo))
                    {
                        m_oPCIEInfo = (ST_PCIEStreamStatisticsInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(pSinfo, typeof(ST_PCIEStreamStatisticsInfo));
                        m_oStreamStatsInfo.ImageReceived = m_oPCIEInfo.imageReceived;
                        m_oStreamStatsInfo.Bandwidth = m_oPCIEInfo.bandwidth;
                        m_oStreamStatsInfo.Fps = m_oPCIEInfo.fps;
                        m_oStreamStatsInfo.LostPacketBlock = m_oPCIEInfo.lostPacketBlock;
                        m_oStreamStatsInfo.ImageError = m_oPCIEInfo.imageError;
                    }
                }
                else
                {
                    // Unknown types return before any allocation, so there is nothing to free.
                    return m_oStreamStatsInfo;
                }
                
                // The buffer is freed whether or not the SDK call succeeded.
                if (pSinfo != IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pSinfo);
                }
            }

            return m_oStreamStatsInfo;
        }

        public virtual bool resetStatisticsInfo()
        {
            if (m_grabbSource != null)
            {
                return m_grabbSource.resetStatisticsInfo();
            }

            return false;
        }
        
        /// <summary>
        /// 释放内存数据块中的"CameraDataBlock"
        /// </summary>
        public virtual void Dispose()
        {
            // Order matters: Stop detaches the callback and stops the SDK stream before the cache
            // thread stops and the source is disposed.
            if (m_grabbStart)
            {
                Stop();
            }
            if (m_grabbThread != null && m_grabbThread.IsStart)
            {
                m_grabbThread.Stop();
            }

            // 释放相机对象
            if (m_grabbSource != null)
            {
                m_grabbSource.Dispose();
                // With the source null, the setters and resetStatisticsInfo return false, and
                // getStatisticsInfo returns the last cached values.
                m_grabbSource = null;
            }
        }

        /// <summary>
        /// 图片旋转
        /// </summary>
        /// <returns></returns>
        public virtual bool SetImageRotate(ImageRotateEnum Angle)
        {
            // The angle is read only when a frame is processed, so a change applies from the next
            // frame on in every mode; the method always returns true.
            m_RotationAngle = Angle;
            
            return true;
        }

        // Gige流统计信息结构
        public struct ST_GIGEStreamStatisticsInfo
        {
            /// <summary>
            /// PtrToStructure maps native memory onto these fields in declaration order, since C#
            /// structs are sequential by default, so their order and types, reserved ones included,
            /// must match the SDK struct exactly.
            /// </summary>
            public uint lostPacket;
            public uint resendPacket;
            public uint resendRequest;
            public uint redundantPacket;
            public uint recoveredPacket;
            public uint invalidFormatPacket;
            public uint reserved0;
            public uint reserved1;
            public uint reserved2;
            public uint reserved3;
            public uint imageError;
            public uint lostPacketBlock;
            public uint overrideBlock;
            public uint tooManyConsecutiveResendsBlock;
            public uint tooManyLostPacketBlock;
            public uint reserved4;
            public uint missingBlockID;
            public uint reserved5;
            public uint reserved6;
            public uint reserved7;
            public uint reserved8;
            public uint imageReceived;
            public double fps;
            public double bandwidth;
            public uint reserved9;
            public uint reserved10;
            public uint reserved11;
            public uint reserved12;
        }

        // PCIE流统计信息结构
        public struct ST_PCIEStreamStatisticsInfo
        {
            /// <summary>
            /// The same field-order rule applies; getStatisticsInfo reads this layout when the
            /// camera type is 3.
            /// </summary>
            public uint imageError;
            public uint lostPacketBlock;
            public uint overrideBlock;
            public uint missingBlockID;
            public uint reserved0;
            public uint reserved1;
            public uint reserved2;
            public uint reserved3;
            public uint reserved4;
            public uint reserved5;
            public uint reserved6;
            public uint reserved7;
            public uint imageReceived;
            public double fps;
            public double bandwidth;
            public uint reserved8;
            public uint reserved9;
            public uint reserved10;
            public uint reserved11;
            public uint reserved12;
            public uint reserved13;
            public uint reserved14;
            public uint reserved15;
        }

        // U3V流统计信息结构
        public struct ST_U3VStreamStatisticsInfo
        {
            /// <summary>
            /// Field for field the same as ST_PCIEStreamStatisticsInfo; getStatisticsInfo reads it
            /// when the camera type is 1.
            /// </summary>
            public uint imageError;
            public uint lostPacketBlock;
            public uint overrideBlock;
            public uint missingBlockID;
            public uint reserved0;
            public uint reserved1;
            public uint reserved2;
            public uint reserved3;
            public uint reserved4;
            public uint reserved5;
            public uint reserved6;
            public uint reserved7;
            public uint imageReceived;
            public double fps;
            public double bandwidth;
            public uint reserved8;
            public uint reserved9;
            public uint reserved10;
            public uint reserved11;
            public uint reserved12;
            public uint reserved13;
            public uint reserved14;
            public uint reserved15;
        }
    }
}
