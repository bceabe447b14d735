/*
 * Declares the library's public contracts for camera access: device description, the device with
 * its stream, trigger and parameters, frame data, and event argument shapes. Parameters are
 * reached through IParameterCollection, whose indexers are overloaded on typed name interfaces, so
 * the kind of name passed decides which accessor comes back. Every parameter accessor is
 * IDisposable, and callers such as Trigger dispose each one right after use. EnumParameter shows
 * the failure style of these accessors: empty text, false or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// The public faces of the library's classes, each declaring the public members of its class.
    /// </summary>
    public interface IDeviceInfo
    {
        string Key { get; }
        string Name { get; }
        uint DeviceType { get; }
    }

    /// <summary>
    /// IDevice exposes the stream, trigger, user-set and parameter objects as properties, and has
    /// open, close and lost events; AddOpenHandler, AddCloseHandler and AddLostHandler take raw
    /// pointers besides those events.
    /// </summary>
    public interface IDevice : IDisposable
    {
        string DeviceKey { get; }
        IDeviceInfo DeviceInfo { get; }
        byte[] UserPrivateData { get; }
        bool IsOpen { get; }
        IStream StreamGrabber { get; }
        ITrigger TriggerSet { get; }
        IUserSet UserSet { get; }
        IParameterCollection ParameterCollection { get; }
        bool IsGrabbing { get; }
        bool IsTriggerOn { get; }
        event EventHandler<EventArgs> CameraClosed;
        event EventHandler<EventArgs> CameraOpened;
        event EventHandler<EventArgs> ConnectionLost;
        event EventHandler<StreamEventArgs> StreamArgEvent;
        event EventHandler<MsgChannelArgs> MsgChannelArgEvent;
        int WriteUserPrivateData(byte[] data);
        int ReadUARTData(ref byte[] data, int nLength);
        int WriteUARTData(byte[] data);
        int SaveDeviceCfg(string strFullFileName);
        int LoadDeviceCfg(string strFullFileName, ref List<string> oErrPropertyList);
        bool Open();
        bool Close();
        void AddOpenHandler(IntPtr pHandle, IntPtr pParam);
        void AddCloseHandler(IntPtr pHandle, IntPtr pParam);
        void AddLostHandler(IntPtr pHandle, IntPtr pParam);
        bool GrabUsingGrabLoopThread();
        bool ShutdownGrab();
        bool ExecuteSoftwareTrigger();
        /// <summary>
        /// The two WaitForFrameTriggerReady overloads differ only in the type of their out
        /// argument, so the variable a caller passes picks one. IFrameRawData is disposable and
        /// IGrabbedRawData is not.
        /// </summary>
        bool WaitForFrameTriggerReady(out IFrameRawData data, int timeoutMs);
        bool WaitForFrameTriggerReady(out IGrabbedRawData data, int timeoutMs);
    }

    public interface IStream : IDisposable
    {
        bool IsStart { get; }
        event EventHandler<EventArgs> GrabStarted;
        event EventHandler<EventArgs> GrabStoped;
        event EventHandler<GrabbedEventArgs> ImageGrabbed;
        IGrabbingThread GrabbingThread { get; }
        /// <summary>
        /// The Start overloads combine an optional frame limit with a grab strategy and a loop
        /// type; the parameterless Start takes none of them.
        /// </summary>
        bool Start();
        bool Start(long maxImages);
        bool Start(GrabStrategyEnum strategy, GrabLoop grabLoopType);
        bool Start(long maxImages, GrabStrategyEnum strategy, GrabLoop grabLoopType);
        bool Start(GrabLoop grabLoopType);
        bool WaitForOneFrame(out IFrameRawData data, int timeoutMs);
        /// <summary>
        /// imageRotate comes in a managed form over byte arrays and an IntPtr form that also takes
        /// the destination size. Both report the rotated height and width through out arguments.
        /// </summary>
        byte[] imageRotate(ImageRotateEnum m_RotationAngle, int srcRaw_Height, int srcRaw_Width, int srcImageSize, byte[] srcFrame, out int dstRaw_Height, out int dstRaw_Width);
        bool WaitForOneShot(out IGrabbedRawData data, int timeoutMs);
        bool Stop();
        void AddGrabbedHandler(IntPtr pHandle, IntPtr pParam);
        IntPtr imageRotate(ImageRotateEnum m_RotationAngle, int dstImageSize, int srcRaw_Height, int srcRaw_Width, IntPtr srcFrame, out int dstRaw_Height, out int dstRaw_Width);
        bool SetBufferCount(int nCount);
        bool setInterPacketTimeout(int nTimeout);
        bool setSingleResendMaxPacketNum(int nMaxPacketNum);
        bool setMaxLostPacketNum(int nMaxLostPacketNum);
        IStreamStatisticsInfo getStatisticsInfo();
        bool resetStatisticsInfo();
        bool SetImageRotate(ImageRotateEnum Angle);
    }

    public interface IGrabbingThread : IDisposable
    {
        bool IsStart { get; }
        event EventHandler<GrabbedEventArgs> ImageGrabbed;
        void Start();
        void Stop();
        void Schedule(ref CLC_Frame frame);
    }

    public interface ITrigger
    {
        bool IsOpen { get; }
        bool ExecuteSoftwareTrigger();
    }

    public interface IUserSet : IDisposable
    {
    }

    public interface IParameterCollection : IDisposable
    {
        /// <summary>
        /// Overload resolution picks the indexer from the static type of the name:
        /// ParametrizeNameSet.TriggerMode is an IEnumName and so yields an IEnumParameter.
        /// </summary>
        IBooleanParameter this[IBooleanName name] { get; }
        ICommandParameter this[ICommandName name] { get; }
        IEnumParameter this[IEnumName name] { get; }
        IFloatParameter this[IFloatName name] { get; }
        IIntegraParameter this[IIntegerName name] { get; }
        IStringParameter this[IStringName name] { get; }
    }

    /// <summary>
    /// The six name interfaces each expose only Name, but because they are separate types the
    /// collection's indexers can be told apart, which plain strings could not do.
    /// </summary>
    public interface IBooleanName
    {
        string Name { get; }
    }

    public interface ICommandName
    {
        string Name { get; }
    }

    public interface IEnumName
    {
        string Name { get; }
    }

    public interface IFloatName
    {
        string Name { get; }
    }

    public interface IIntegerName
    {
        string Name { get; }
    }

    public interface IStringName
    {
        string Name { get; }
    }

    /// <summary>
    /// Setters return bool for success. EnumParameter, for one, returns false both when its node is
    /// missing and when the SDK call throws.
    /// </summary>
    public interface IBooleanParameter : IDisposable
    {
        bool GetValue();
        bool SetValue(bool value);
    }

    public interface ICommandParameter : IDisposable
    {
        bool Execute();
        bool IsExecuteing();
    }

    public interface IEnumParameter : IDisposable
    {
        string GetValue();
        bool SetValue(string value);
        List<IStringItem> GetEnumEntrys();
    }

    public interface IFloatParameter : IDisposable
    {
        /// <summary>
        /// Float and integer parameters expose their minimum, maximum and increment beside the
        /// value, which callers can read before SetValue to keep a value in range.
        /// </summary>
        double GetMaximum();
        double GetMinimum();
        double GetIncrement();
        double GetValue();
        bool SetValue(double value);
    }

    /// <summary>
    /// Value, range and step are all Int64 here, against double in IFloatParameter.
    /// </summary>
    public interface IIntegraParameter : IDisposable
    {
        Int64 GetMaximum();
        Int64 GetMinimum();
        Int64 GetIncrement();
        Int64 GetValue();
        bool SetValue(Int64 value);
    }

    public interface IStringParameter : IDisposable
    {
        string GetValue();
        bool SetValue(string value);
    }

    /// <summary>
    /// This is the item type of IEnumParameter.GetEnumEntrys; EnumParameter wraps each entry string
    /// in one.
    /// </summary>
    public interface IStringItem
    {
        string Item { get; set; }
    }

    /// <summary>
    /// Carries the frame's memory as a pointer and a size, and links to an IGrabbedRawData through
    /// GrabResult. It is disposable, while IGrabbedRawData is not and offers Clone, ToBitmap and
    /// Show.
    /// </summary>
    public interface IFrameRawData : IDisposable
    {
        IGrabbedRawData GrabResult { get; }
        IntPtr RawData { get; }
        int RawSize { get; }
        int Width { get; }
        int Height { get; }
        bool Valid { get; }
        long BlockID { get; }
        long TimeStamp { get; }
        UInt32 ImagePaddingX { get; }
        UInt32 ImagePaddingY { get; }
        GvspPixelFormatType PixelFmt { get; }
    }

    public interface IGrabbedRawData
    {
        byte[] Image { get; }
        IntPtr Raw { get; }
        int ImageSize { get; }
        int Width { get; }
        int Height { get; }
        long BlockID { get; }
        long TimeStamp { get; }
        UInt32 ImagePaddingX { get; }
        UInt32 ImagePaddingY { get; }
        GvspPixelFormatType PixelFmt { get; }
        IChunkData ChunkData { get; }
        Bitmap ToBitmap(bool color);
        void Show(IntPtr pWnd);
        void Show(IntPtr pWnd, float angle);
        IGrabbedRawData Clone();
    }

    public interface IGrabbedEventArg
    {
        IGrabbedRawData GrabResult { get; }
        bool IsClone { get; }
        IGrabbedEventArg Clone();
    }

    public interface IChunkData
    {
        uint ChunkCount { get; }
        bool GetChunkIdByIndex(uint nIndex, ref uint nChunkID);
        bool GetChunkDataByIndex(uint nIndex, ref uint nChunkID, ref List<string> oChunkList);
        bool GetChunkDataByChunkID(uint nChunkID, ref List<string> oChunkList);
        bool SetChunkData(uint nIndex, uint nChunkID, List<string> paramNames);
    }

    public interface IMsgChannelArgs
    {
        MsgChannelEvent EventID { get; }
        ulong BlockID { get; }
        ushort ChannelID { get; }
        ulong Timestamp { get; }
        List<string> ParamNames { get; }
    }

    public interface IStreamEventArgs
    {
        UInt64 BlockID { get; }
        UInt32 Channel { get; }
        UInt64 Timestamp { get; }
        StreamEventStatus StreamEventStatus { get; }
    }

    /// <summary>
    /// Every statistic has a setter as well as a getter.
    /// </summary>
    public interface IStreamStatisticsInfo
    {
        UInt32 ImageError { get; set; }
        UInt32 LostPacketBlock { get; set; }
        UInt32 ImageReceived { get; set; }
        Double Fps { get; set; }
        Double Bandwidth { get; set; }
    }

    public interface IRender : IDisposable
    {
        bool IsOpen { get; }
        /// <summary>
        /// Open's mode is VR_MODE_D3D when omitted. Show accepts the image either as a pointer or
        /// as a byte array, with its width and height.
        /// </summary>
        bool Open(IntPtr ctrlHandler, int width, int height, VideoRenderMode mode = VideoRenderMode.VR_MODE_D3D);
        bool Close();
        bool Show(IntPtr pData, int width, int height);
        bool Show(byte[] pData, int width, int height);
    }
}
