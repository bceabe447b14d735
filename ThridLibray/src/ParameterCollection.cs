/*
 * Turns a typed parameter name into a wrapped SDK node for one camera. Each indexer passes the
 * name text to GetPropertyValue, which either reads a private property of the same name or asks
 * the parameter gateway. A property getter reflects onto a private control method such as
 * ImageFormatControl, and that method reflects onto a parameterless SDK method of a lazily built
 * control object. The result is cast with `as` to the node type the indexer expects and handed to
 * a fresh wrapper. The camera, the control objects and the gateway are shared by all lookups on
 * one instance, and failures anywhere along this path come back as a null node rather than an
 * exception.
 */
using System;
using System.Reflection;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Resolves parameter names to SDK nodes. A name that is not custom is matched against a
    /// private property here; custom names, or names with no matching property, go through the
    /// generic parameter gateway.
    /// </summary>
    internal class ParameterCollection : IParameterCollection, IDisposable
    {
        #region field
        /// <summary>
        /// Passed to every control and gateway constructor. It is stored as given, and Dispose
        /// neither disposes nor clears it.
        /// </summary>
        private CLC_Camera m_camera;
        /// <summary>
        /// Null until the first gateway lookup in Gateway&lt;T&gt;, and null again after Dispose.
        /// </summary>
        private ParameterGateway m_Gateway = null;
        /// <summary>
        /// The control fields below start null. Each is filled by its matching private control
        /// method on first use, and one control object then serves every property of its region.
        /// </summary>
        private CLC_AcquisitionControl m_acquisition = null;
        private CLC_AnalogControl m_analog = null;
        private CLC_DeviceControl m_deviceCtl = null;
        private CLC_ImageFormatControl m_imageFormat = null;
        private CLC_ISPControl m_isp = null;
        private CLC_TransportLayerControl m_transport = null;
        private CLC_DigitalIOControl m_digitalIOCtl = null;
        #endregion

        public virtual IBooleanParameter this[IBooleanName name]
        {
            // The `as` cast yields null if the name is not a BooleanName, and reading IsCustom
            // from it then throws. A node that fails to resolve is passed as null, so the wrapper
            // returns its defaults.
            get { return new BooleanParameter(GetPropertyValue<IBooleanName>(this, name.Name, (name as BooleanName).IsCustom) as CLC_BoolNode); }
        }

        /// <summary>
        /// Follows the same path as the boolean indexer. A node that resolves to any type other
        /// than CLC_CmdNode also becomes null through the `as` cast.
        /// </summary>
        public virtual ICommandParameter this[ICommandName name]
        {
            get { return new CommandParameter(GetPropertyValue<ICommandName>(this, name.Name, (name as CommandName).IsCustom) as CLC_CmdNode); }
        }

        public virtual IEnumParameter this[IEnumName name]
        {
            // The cast is to CLC_EnumNode, so a resolved node of a different node type reaches
            // EnumParameter as null.
            get { return new EnumParameter(GetPropertyValue<IEnumName>(this, name.Name, (name as EnumName).IsCustom) as CLC_EnumNode); }
        }

        public virtual IFloatParameter this[IFloatName name]
        {
            // For example, a FloatName whose text is ExposureTime reaches the private ExposureTime
            // property, which yields the node from the exposureTime SDK method; the wrapper
            // receives it only if that node is a CLC_DoubleNode.
            get { return new FloatParameter(GetPropertyValue<IFloatName>(this, name.Name, (name as FloatName).IsCustom) as CLC_DoubleNode); }
        }

        public virtual IIntegraParameter this[IIntegerName name]
        {
            // Traced for the text ImageWidth: GetPropertyValue finds the private ImageWidth
            // property, whose getter calls GetParameterNode(this, "ImageFormatControl", "width").
            // That finds ImageFormatControl(string), which calls the parameterless width method on
            // m_imageFormat. Each read builds a new wrapper, and IntegraParameter disposes its
            // node in its own Dispose, so disposing the wrapper releases that node.
            get { return new IntegraParameter(GetPropertyValue<IIntegerName>(this, name.Name, (name as IntegerName).IsCustom) as CLC_IntNode); }
        }

        public virtual IStringParameter this[IStringName name]
        {
            // The text must match a property here exactly; for example, DeviceSerialNumber
            // resolves through the device control, while any other text goes to the gateway.
            get { return new StringParameter(GetPropertyValue<IStringName>(this, name.Name, (name as StringName).IsCustom) as CLC_StringNode); }
        }

        #region AcquisitionControl
        /// <summary>
        /// Each private property calls a same-named control method (such as AcquisitionControl)
        /// through reflection, passing the SDK method name. Renaming a property or a control method
        /// silently breaks that lookup.
        /// </summary>
        private object AcquisitionStart
        {
            // The second argument is a string, so GetParameterNode looks for
            // AcquisitionControl(string) and passes the SDK method name as its single argument.
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionStart"); }
        }

        private object AcquisitionStop
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionStop"); }
        }

        private object AcquisitionFrameCount
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionFrameCount"); }
        }

        private object AcquisitionFrameRate
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionFrameRate"); }
        }

        private object AcquisitionFrameRateEnable
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionFrameRateEnable"); }
        }

        private object AcquisitionMode
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionMode"); }
        }

        private object ExposureAuto
        {
            get { return GetParameterNode(this, "AcquisitionControl", "exposureAuto"); }
        }

        private object ExposureMode
        {
            get { return GetParameterNode(this, "AcquisitionControl", "exposureMode"); }
        }

        private object ExposureTime
        {
            get { return GetParameterNode(this, "AcquisitionControl", "exposureTime"); }
        }

        private object TriggerActivation
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerActivation"); }
        }

        private object TriggerDelay
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerDelay"); }
        }

        private object TriggerMode
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerMode"); }
        }

        private object TriggerSelector
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerSelector"); }
        }

        private object TriggerSource
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerSource"); }
        }

        private object TriggerSoftware
        {
            get { return GetParameterNode(this, "AcquisitionControl", "triggerSoftware"); }
        }

        private object ResultingFrameRateAbs
        {
            get { return GetParameterNode(this, "AcquisitionControl", "resultingFrameRateAbs"); }
        }

        private object AcquisitionLineRate
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionLineRate"); }
        }

        private object AcquisitionLineRateEnable
        {
            get { return GetParameterNode(this, "AcquisitionControl", "acquisitionLineRateEnable"); }
        }


        #endregion

        #region AnalogControl
        private object BlackLevelSelector
        {
            // The property name differs from the SDK text: the caller's name must be
            // BlackLevelSelector, matching the property, while blackLevelSelector is only the SDK
            // method it calls.
            get { return GetParameterNode(this, "AnalogControl", "blackLevelSelector"); }
        }

        private object BlackLevelAuto
        {
            get { return GetParameterNode(this, "AnalogControl", "blackLevelAuto"); }
        }

        private object BlackLevel
        {
            get { return GetParameterNode(this, "AnalogControl", "blackLevel"); }
        }

        private object GainAuto
        {
            get { return GetParameterNode(this, "AnalogControl", "gainAuto"); }
        }

        private object GainRaw
        {
            get { return GetParameterNode(this, "AnalogControl", "gainRaw"); }
        }

        private object Gamma
        {
            get { return GetParameterNode(this, "AnalogControl", "gamma"); }
        }

        private object BalanceRatioSelector
        {
            get { return GetParameterNode(this, "AnalogControl", "balanceRatioSelector"); }
        }

        private object BalanceWhiteAuto
        {
            get { return GetParameterNode(this, "AnalogControl", "balanceWhiteAuto"); }
        }

        private object BalanceRatio
        {
            get { return GetParameterNode(this, "AnalogControl", "balanceRatio"); }
        }

        #endregion

        #region DeviceControl
        private object DeviceUserID
        {
            get { return GetParameterNode(this, "DeviceControl", "deviceUserID"); }
        }

        private object DeviceSerialNumber
        {
            get { return GetParameterNode(this, "DeviceControl", "deviceSerialNumber"); }
        }

        #endregion

        #region ImageFormatControl

        private object ImageHeight
        {
            // The property is ImageHeight while the SDK method is height, so the text height alone
            // matches no property and is sent to the gateway instead.
            get { return GetParameterNode(this, "ImageFormatControl", "height"); }
        }

        private object ImageWidth
        {
            get { return GetParameterNode(this, "ImageFormatControl", "width"); }
        }

        private object ImageOffsetX
        {
            get { return GetParameterNode(this, "ImageFormatControl", "offsetX"); }
        }

        private object ImageOffsetY
        {
            get { return GetParameterNode(this, "ImageFormatControl", "offsetY"); }
        }

        private object ImagePixelFormat
        {
            get { return GetParameterNode(this, "ImageFormatControl", "pixelFormat"); }
        }

        private object ImageReverseX
        {
            get { return GetParameterNode(this, "ImageFormatControl", "reverseX"); }
        }

        private object ImageReverseY
        {
            get { return GetParameterNode(this, "ImageFormatControl", "reverseY"); }
        }

        #endregion

        #region ISPControl
        private object Brightness
        {
            get { return GetParameterNode(this, "ISPControl", "brightness"); }
        }

        private object Sharpness
        {
            get { return GetParameterNode(this, "ISPControl", "sharpness"); }
        }

        private object SharpnessAuto
        {
            get { return GetParameterNode(this, "ISPControl", "sharpnessAuto"); }
        }

        private object SharpnessEnable
        {
            get { return GetParameterNode(this, "ISPControl", "sharpnessEnable"); }
        }

        private object Contrast
        {
            get { return GetParameterNode(this, "ISPControl", "contrast"); }
        }

        private object ContrastMode
        {
            get { return GetParameterNode(this, "ISPControl", "contrastMode"); }
        }

        private object ContrastThreshold
        {
            get { return GetParameterNode(this, "ISPControl", "contrastThreshold"); }
        }

        private object DenoisingMode
        {
            get { return GetParameterNode(this, "ISPControl", "denoisingMode"); }
        }

        private object Denoising
        {
            get { return GetParameterNode(this, "ISPControl", "denoising"); }
        }

        private object Hue
        {
            get { return GetParameterNode(this, "ISPControl", "hue"); }
        }

        private object Saturation
        {
            get { return GetParameterNode(this, "ISPControl", "saturation"); }
        }

        private object Digitalshift
        {
            get { return GetParameterNode(this, "ISPControl", "digitalshift"); }
        }

        #endregion

        #region TransportLayerControl
        private object GevSCPD
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevSCPD"); }
        }

        private object GevCurrentIPConfigurationDHCP
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevCurrentIPConfigurationDHCP"); }
        }

        private object GevCurrentIPConfigurationPersistentIP
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevCurrentIPConfigurationPersistentIP"); }
        }

        private object GevPersistentIPAddress
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevPersistentIPAddress"); }
        }

        private object GevPersistentSubnetMask
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevPersistentSubnetMask"); }
        }

        private object GevPersistentDefaultGateway
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevPersistentDefaultGateway"); }
        }

        private object GevGVCPHeartbeatDisable
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevGVCPHeartbeatDisable"); }
        }

        /// <summary>
        /// The lowercase property name must equal the name text passed in, since the lookup by
        /// property name is case-sensitive.
        /// </summary>
        private object gevSCPSPacketSize
        {
            get { return GetParameterNode(this, "TransportLayerControl", "gevSCPSPacketSize"); }
        }

        #endregion

        #region DigitalIOControl

        private object IOLineSelector
        {
            // The IO prefix exists only on the property name; the SDK method called is
            // lineSelector.
            get { return GetParameterNode(this, "DigitalIOControl", "lineSelector"); }
        }

        private object IOUserOutputSelector
        {
            get { return GetParameterNode(this, "DigitalIOControl", "userOutputSelector"); }
        }

        private object IOUserOutputValue
        {
            get { return GetParameterNode(this, "DigitalIOControl", "userOutputValue"); }
        }

        private object IOLineStatus
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineStatus"); }
        }

        private object IOLineStatusAll
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineStatusAll"); }
        }

        private object IOLineMode
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineMode"); }
        }

        private object IOLineSource
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineSource"); }
        }

        private object IOLineInverter
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineInverter"); }
        }

        private object IOLineDebouncerTimeAbs
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineDebouncerTimeAbs"); }
        }

        private object LineDetectionLevel
        {
            // Unlike most properties in this region, this one has no IO prefix, so its name is
            // looked up exactly as written.
            get { return GetParameterNode(this, "DigitalIOControl", "lineDetectionLevel"); }
        }

        private object LineDebouncingPeriod
        {
            get { return GetParameterNode(this, "DigitalIOControl", "lineDebouncingPeriod"); }
        }

        #endregion

        public ParameterCollection(CLC_Camera camera)
        {
            // Only stores the camera. No control object or gateway is created until a lookup needs
            // one.
            m_camera = camera;
        }

        /// <summary>
        /// T only picks the gateway node kind. Any exception is reported through Catcher and
        /// produces null.
        /// </summary>
        private object GetPropertyValue<T>(object target, string name, bool custom)
        {
            PropertyInfo pi;
            try
            {
                // When custom is true, reflection is skipped and the name goes straight to the
                // gateway.
                if (!custom)
                {
                    // The lookup is non-public only, so a public property with the same name is
                    // not found and the call falls through to the gateway.
                    pi = target.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance);
                    if (pi != null)
                    {
                        // A matching property whose getter yields null still returns null here.
                        // The gateway is tried only when no property matches.
                        return pi.GetValue(target, null);
                    }
                }
                // Reached for custom names and for non-custom names with no private property. T is
                // forwarded unchanged to MagicNode.
                return Gateway<T>(name);
            }
            catch (Exception e)
            {
                // Covers exceptions from the property lookup, from building the gateway and from
                // MagicNode.
                Catcher.Show(e);
            }
            return null;
        }

        /// <summary>
        /// Picks the overload by the runtime types of argv, so a null element throws and ends in
        /// null. A missing method also returns null.
        /// </summary>
        private object GetParameterNode(object target, string methodname, params object[] argv)
        {
            object node = null;
            try
            {
                // For property getters argv holds one string, giving types [string]. For control
                // methods argv is empty, giving a zero-length array that matches only a
                // parameterless overload.
                int argCount = argv.GetLength(0);
                Type[] types = new Type[argCount];
                for (int i = 0; i < argCount; i++)
                    types[i] = argv[i].GetType();

                // Public and non-public instance methods are both searched, so this helper reaches
                // this class's private control methods as well as the public methods of the SDK
                // control objects. Static methods are not matched.
                MethodInfo mi = target.GetType().GetMethod(methodname, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, types, null);
                if (mi == null)
                    return node;

                // An exception thrown inside the invoked method arrives wrapped in
                // TargetInvocationException and is caught below.
                node = mi.Invoke(target, argv);
                return node;
            }
            catch (Exception e)
            {
                Catcher.Show(e);
                return node;
            }
        }

        /// <summary>
        /// The gateway is created on first use and kept until Dispose.
        /// </summary>
        private object Gateway<T>(string name)
        {
            if (m_Gateway == null)
            {
                // The gateway receives the same camera as the controls.
                m_Gateway = new ParameterGateway(m_camera);
            }

            return m_Gateway.MagicNode<T>(name);
        }

        /// <summary>
        /// Each control object is created lazily on first access and reused; its SDK method is
        /// called with no arguments.
        /// </summary>
        private object AcquisitionControl(string methodname)
        {
            if (m_acquisition == null)
            {
                // Later calls reuse this object, so every acquisition property reads its node from
                // the same control instance.
                m_acquisition = new CLC_AcquisitionControl(m_camera);
            }

            // An empty array is passed rather than null. An explicit null would make argv null,
            // GetLength would then throw, and the lookup would end in null.
            return GetParameterNode(m_acquisition, methodname, new object[0]);
        }

        private object AnalogControl(string methodname)
        {
            if (m_analog == null)
            {
                m_analog = new CLC_AnalogControl(m_camera);
            }

            return GetParameterNode(m_analog, methodname, new object[0]);
        }

        private object DeviceControl(string methodname)
        {
            if (m_deviceCtl == null)
            {
                m_deviceCtl = new CLC_DeviceControl(m_camera);
            }

            return GetParameterNode(m_deviceCtl, methodname, new object[0]);
        }

        /// <summary>
        /// This is the only control that checks for a null camera; the others pass a null camera
        /// straight to the SDK constructor.
        /// </summary>
        private object ImageFormatControl(string methodname)
        {
            if (m_camera == null)
            {
                // This null flows back through GetParameterNode and the property to the indexer,
                // which wraps a null node.
                return null;
            }

            if (m_imageFormat == null)
            {
                m_imageFormat = new CLC_ImageFormatControl(m_camera);
            }

            return GetParameterNode(m_imageFormat, methodname, new object[0]);
        }

        private object ISPControl(string methodname)
        {
            if (m_isp == null)
            {
                // The image-processing properties such as Brightness and Hue all share this single
                // control once it exists.
                m_isp = new CLC_ISPControl(m_camera);
            }

            return GetParameterNode(m_isp, methodname, new object[0]);
        }

        private object TransportLayerControl(string methodname)
        {
            if (m_transport == null)
            {
                // The network properties, such as gevSCPD and the persistent IP settings, are all
                // read from this one control.
                m_transport = new CLC_TransportLayerControl(m_camera);
            }

            return GetParameterNode(m_transport, methodname, new object[0]);
        }

        private object DigitalIOControl(string methodname)
        {
            if (m_digitalIOCtl == null)
            {
                m_digitalIOCtl = new CLC_DigitalIOControl(m_camera);
            }

            return GetParameterNode(m_digitalIOCtl, methodname, new object[0]);
        }

        /// <summary>
        /// Releases every control created so far and the gateway. The fields are cleared, so a
        /// later access recreates them.
        /// </summary>
        public virtual void Dispose()
        {
            // Each control is disposed only if it was created. Controls that were never accessed
            // stay null and are skipped.
            if (m_acquisition != null)
            {
                m_acquisition.Dispose();
                m_acquisition = null;
            }

            if (m_analog != null)
            {
                m_analog.Dispose();
                m_analog = null;
            }

            if (m_imageFormat != null)
            {
                m_imageFormat.Dispose();
                m_imageFormat = null;
            }

            if (m_isp != null)
            {
                m_isp.Dispose();
                m_isp = null;
            }

            if (m_deviceCtl != null)
            {
                m_deviceCtl.Dispose();
                m_deviceCtl = null;
            }

            if (m_transport != null)
            {
                m_transport.Dispose();
                m_transport = null;
            }

            if (m_digitalIOCtl != null)
            {
                m_digitalIOCtl.Dispose();
                m_digitalIOCtl = null;
            }

            // The gateway is released last. The camera field is kept, so controls and the gateway
            // can be rebuilt from it after this call.
            if (m_Gateway != null)
            {
                m_Gateway.Dispose();
                m_Gateway = null;
            }
        }
    }
}
