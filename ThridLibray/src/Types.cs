using System;

namespace ThridLibray
{
    /// <summary>
    /// Which thread hands frames to the caller: the SDK's, none (polling), or the cache thread.
    /// </summary>
    public enum GrabLoop
    {
        ProvidedByStreamGrabber,
        ProvidedByUser,
        ProvidedByGrabberCache
    }

    public enum ImageRotateEnum
    {
        rotation0Degrees,
        rotation90Degrees,
        rotation180Degrees,
        rotation270Degrees
    }

    /// <summary>
    /// Message-channel event ids, as the camera sends them.
    /// </summary>
    public enum MsgChannelEvent : ushort
    {
        ExposureEnd = 0x9001
    }

    public enum MessageType
    {
        UnKnown,
        Info,
        Warning,
        Error
    }

    public enum LogType
    {
        Daily,
        Weekly,
        Monthly,
        Annually
    }

    public delegate void CameraStatusDelegate(IntPtr param);

    public delegate void GrabbedDelegate(IntPtr param, IntPtr data, int size, int width, int height);

    /// <summary>
    /// A status callback with the parameter handed back to it on each notify.
    /// </summary>
    class UnmanagedStatusHandle
    {
        public CameraStatusDelegate Handle;
        public IntPtr Param;

        public void Notify()
        {
            Handle(Param);
        }
    }
}
