// Stands in for the camera SDK's LConv layer: the virtual camera's feature nodes, the gateway that
// finds them by GenICam name, and the control classes that name them by method.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Dahua.LConv
{
    /// <summary>
    /// A node reads and writes one feature while its camera is connected.
    /// </summary>
    public abstract class CLC_Node : IDisposable
    {
        readonly CLC_Camera m_camera;
        readonly CLC_Camera.Feature m_feature;

        internal CLC_Node(CLC_Camera camera, CLC_Camera.Feature feature)
        {
            m_camera = camera;
            m_feature = feature;
        }

        /// <summary>
        /// False when the camera is not connected or pick finds nothing.
        /// </summary>
        internal bool Read<T>(Func<CLC_Camera.Feature, object> pick, ref T value)
        {
            lock (m_camera.Lock)
            {
                object v = m_camera.Ready ? pick(m_feature) : null;
                if (v == null)
                {
                    return false;
                }
                value = (T)v;
                return true;
            }
        }

        /// <summary>
        /// Sets the feature, or for a command executes it, and wakes the grabbing threads.
        /// </summary>
        internal bool Write(object value)
        {
            lock (m_camera.Lock)
            {
                if (!m_camera.Ready)
                {
                    return false;
                }
                Monitor.PulseAll(m_camera.Lock);
                if (m_feature.Kind == 'C')
                {
                    m_camera.Execute(m_feature.Name);
                    return true;
                }
                return m_feature.Set(value);
            }
        }

        public void Dispose()
        {
        }
    }

    public class CLC_BoolNode : CLC_Node
    {
        internal CLC_BoolNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool getValue(ref ValueType value) { return Read(f => f.Value, ref value); }
        public bool setValue(bool value) { return Write(value); }
    }

    public class CLC_IntNode : CLC_Node
    {
        internal CLC_IntNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool getValue(ref ValueType value) { return Read(f => f.Value, ref value); }
        public bool getMinVal(ref ValueType value) { return Read(f => (long)f.Min, ref value); }
        public bool getMaxVal(ref ValueType value) { return Read(f => (long)f.Max, ref value); }
        public bool getIncrement(ref ValueType value) { return Read(f => (long)f.Inc, ref value); }
        public bool setValue(long value) { return Write(value); }
    }

    /// <summary>
    /// The float features have a range and no increment, so getIncrement returns false.
    /// </summary>
    public class CLC_DoubleNode : CLC_Node
    {
        internal CLC_DoubleNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool getValue(ref ValueType value) { return Read(f => f.Value, ref value); }
        public bool getMinVal(ref ValueType value) { return Read(f => f.Min, ref value); }
        public bool getMaxVal(ref ValueType value) { return Read(f => f.Max, ref value); }
        public bool getIncrement(ref ValueType value) { return Read(f => null, ref value); }
        public bool setValue(double value) { return Write(value); }
    }

    /// <summary>
    /// An enumeration's value and entries are their symbolic names.
    /// </summary>
    public class CLC_EnumNode : CLC_Node
    {
        internal CLC_EnumNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool getValue(out string value) { value = string.Empty; return Read(f => f.Value, ref value); }
        public bool setValue(string value) { return Write(value); }
        public bool getEntries(ref List<string> entries) { return Read(f => new List<string>(f.Entries), ref entries); }
    }

    public class CLC_StringNode : CLC_Node
    {
        internal CLC_StringNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool getValue(out string value) { value = string.Empty; return Read(f => f.Value, ref value); }
        public bool setValue(string value) { return Write(value); }
    }

    public class CLC_CmdNode : CLC_Node
    {
        internal CLC_CmdNode(CLC_Camera camera, CLC_Camera.Feature feature) : base(camera, feature) { }
        public bool execute() { return Write(null); }
    }

    /// <summary>
    /// Finds a node by its GenICam feature name; null when the camera has no feature of that name
    /// and kind.
    /// </summary>
    public class CLC_ParameterGateway : IDisposable
    {
        readonly CLC_Camera m_camera;

        public CLC_ParameterGateway(CLC_Camera camera)
        {
            m_camera = camera;
        }

        T Node<T>(string name, char kind, Func<CLC_Camera, CLC_Camera.Feature, T> make) where T : class
        {
            CLC_Camera.Feature f = m_camera.Find(name, kind);
            return f == null ? null : make(m_camera, f);
        }

        public CLC_BoolNode BooleanParamter(string name) { return Node(name, 'B', (c, f) => new CLC_BoolNode(c, f)); }
        public CLC_IntNode IntegerParameter(string name) { return Node(name, 'I', (c, f) => new CLC_IntNode(c, f)); }
        public CLC_DoubleNode DoubleParameter(string name) { return Node(name, 'F', (c, f) => new CLC_DoubleNode(c, f)); }
        public CLC_EnumNode EnumeratorParameter(string name) { return Node(name, 'E', (c, f) => new CLC_EnumNode(c, f)); }
        public CLC_StringNode StringParameter(string name) { return Node(name, 'S', (c, f) => new CLC_StringNode(c, f)); }
        public CLC_CmdNode CommandParameter(string name) { return Node(name, 'C', (c, f) => new CLC_CmdNode(c, f)); }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A control class names each of its features by a method: the feature is the method's name
    /// with its first letter raised.
    /// </summary>
    public abstract class CLC_Control : IDisposable
    {
        readonly CLC_ParameterGateway m_gateway;

        internal CLC_Control(CLC_Camera camera)
        {
            m_gateway = new CLC_ParameterGateway(camera);
        }

        static string Feature(string method) { return char.ToUpperInvariant(method[0]) + method.Substring(1); }
        internal CLC_BoolNode Bool([CallerMemberName] string m = null) { return m_gateway.BooleanParamter(Feature(m)); }
        internal CLC_IntNode Int([CallerMemberName] string m = null) { return m_gateway.IntegerParameter(Feature(m)); }
        internal CLC_DoubleNode Double([CallerMemberName] string m = null) { return m_gateway.DoubleParameter(Feature(m)); }
        internal CLC_EnumNode Enum([CallerMemberName] string m = null) { return m_gateway.EnumeratorParameter(Feature(m)); }
        internal CLC_StringNode String([CallerMemberName] string m = null) { return m_gateway.StringParameter(Feature(m)); }
        internal CLC_CmdNode Cmd([CallerMemberName] string m = null) { return m_gateway.CommandParameter(Feature(m)); }

        public void Dispose()
        {
        }
    }

    public class CLC_AcquisitionControl : CLC_Control
    {
        public CLC_AcquisitionControl(CLC_Camera camera) : base(camera) { }
        public CLC_IntNode acquisitionFrameCount() { return Int(); }
        public CLC_DoubleNode acquisitionFrameRate() { return Double(); }
        public CLC_BoolNode acquisitionFrameRateEnable() { return Bool(); }
        public CLC_EnumNode acquisitionMode() { return Enum(); }
        public CLC_EnumNode exposureAuto() { return Enum(); }
        public CLC_EnumNode exposureMode() { return Enum(); }
        public CLC_DoubleNode exposureTime() { return Double(); }
        public CLC_EnumNode triggerActivation() { return Enum(); }
        public CLC_DoubleNode triggerDelay() { return Double(); }
        public CLC_EnumNode triggerMode() { return Enum(); }
        public CLC_EnumNode triggerSelector() { return Enum(); }
        public CLC_EnumNode triggerSource() { return Enum(); }
        public CLC_CmdNode triggerSoftware() { return Cmd(); }
        public CLC_CmdNode acquisitionStart() { return Cmd(); }
        public CLC_CmdNode acquisitionStop() { return Cmd(); }
        public CLC_DoubleNode resultingFrameRateAbs() { return Double(); }
        public CLC_DoubleNode acquisitionLineRate() { return Double(); }
        public CLC_BoolNode acquisitionLineRateEnable() { return Bool(); }
    }

    public class CLC_AnalogControl : CLC_Control
    {
        public CLC_AnalogControl(CLC_Camera camera) : base(camera) { }
        public CLC_EnumNode blackLevelSelector() { return Enum(); }
        public CLC_EnumNode blackLevelAuto() { return Enum(); }
        public CLC_IntNode blackLevel() { return Int(); }
        public CLC_EnumNode gainAuto() { return Enum(); }
        public CLC_DoubleNode gainRaw() { return Double(); }
        public CLC_DoubleNode gamma() { return Double(); }
        public CLC_EnumNode balanceRatioSelector() { return Enum(); }
        public CLC_EnumNode balanceWhiteAuto() { return Enum(); }
        public CLC_DoubleNode balanceRatio() { return Double(); }
    }

    public class CLC_DeviceControl : CLC_Control
    {
        public CLC_DeviceControl(CLC_Camera camera) : base(camera) { }
        public CLC_StringNode deviceUserID() { return String(); }
        public CLC_StringNode deviceSerialNumber() { return String(); }
    }

    public class CLC_ImageFormatControl : CLC_Control
    {
        public CLC_ImageFormatControl(CLC_Camera camera) : base(camera) { }
        public CLC_IntNode height() { return Int(); }
        public CLC_IntNode width() { return Int(); }
        public CLC_IntNode offsetX() { return Int(); }
        public CLC_IntNode offsetY() { return Int(); }
        public CLC_EnumNode pixelFormat() { return Enum(); }
        public CLC_BoolNode reverseX() { return Bool(); }
        public CLC_BoolNode reverseY() { return Bool(); }
    }

    public class CLC_ISPControl : CLC_Control
    {
        public CLC_ISPControl(CLC_Camera camera) : base(camera) { }
        public CLC_IntNode brightness() { return Int(); }
        public CLC_IntNode sharpness() { return Int(); }
        public CLC_BoolNode sharpnessAuto() { return Bool(); }
        public CLC_EnumNode sharpnessEnable() { return Enum(); }
        public CLC_IntNode contrast() { return Int(); }
        public CLC_IntNode hue() { return Int(); }
        public CLC_IntNode saturation() { return Int(); }
        public CLC_IntNode digitalshift() { return Int(); }
        public CLC_EnumNode denoisingMode() { return Enum(); }
        public CLC_IntNode denoising() { return Int(); }
        public CLC_EnumNode contrastMode() { return Enum(); }
        public CLC_IntNode contrastThreshold() { return Int(); }
    }

    public class CLC_TransportLayerControl : CLC_Control
    {
        public CLC_TransportLayerControl(CLC_Camera camera) : base(camera) { }
        public CLC_IntNode gevSCPD() { return Int(); }
        public CLC_BoolNode gevCurrentIPConfigurationDHCP() { return Bool(); }
        public CLC_BoolNode gevCurrentIPConfigurationPersistentIP() { return Bool(); }
        public CLC_StringNode gevPersistentIPAddress() { return String(); }
        public CLC_StringNode gevPersistentSubnetMask() { return String(); }
        public CLC_StringNode gevPersistentDefaultGateway() { return String(); }
        public CLC_BoolNode gevGVCPHeartbeatDisable() { return Bool(); }
        public CLC_IntNode gevSCPSPacketSize() { return Int(); }
    }

    public class CLC_DigitalIOControl : CLC_Control
    {
        public CLC_DigitalIOControl(CLC_Camera camera) : base(camera) { }
        public CLC_EnumNode lineSelector() { return Enum(); }
        public CLC_EnumNode userOutputSelector() { return Enum(); }
        public CLC_BoolNode userOutputValue() { return Bool(); }
        public CLC_BoolNode lineStatus() { return Bool(); }
        public CLC_IntNode lineStatusAll() { return Int(); }
        public CLC_EnumNode lineMode() { return Enum(); }
        public CLC_EnumNode lineSource() { return Enum(); }
        public CLC_BoolNode lineInverter() { return Bool(); }
        public CLC_DoubleNode lineDebouncerTimeAbs() { return Double(); }
        public CLC_EnumNode lineDetectionLevel() { return Enum(); }
        public CLC_DoubleNode lineDebouncingPeriod() { return Double(); }
    }
}
