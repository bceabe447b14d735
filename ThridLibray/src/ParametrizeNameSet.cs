/*
 * Supplies device parameter names as typed name objects for IParameterCollection's indexers. The
 * interface each property returns (integer, float, boolean, enum, string or command) decides which
 * indexer is chosen and so which accessor comes back. The string inside is the parameter's name as
 * passed on, and every name is built with false as its second argument. Trigger shows the flow:
 * pass a property into the collection, use the parameter it returns, then dispose it. Nothing here
 * checks that a camera offers a given name.
 */
namespace ThridLibray
{
    /// <summary>
    /// 用于获取也定义参数名
    /// </summary>
    public class ParametrizeNameSet
    {
        /// <summary>
        /// 触发相关
        /// </summary>
        public static IIntegerName AcquisitionFrameCount { get { return new IntegerName("AcquisitionFrameCount", false); } }
        /// <summary>
        /// Every property builds a new name object on each read and nothing is cached, so two reads
        /// of the same property give two separate instances.
        /// </summary>
        public static IFloatName AcquisitionFrameRate { get { return new FloatName("AcquisitionFrameRate", false); } }
        /// <summary>
        /// AcquisitionFrameRateEnable is a boolean name, so the collection returns an
        /// IBooleanParameter for it, while AcquisitionFrameRate is a float name.
        /// </summary>
        public static IBooleanName AcquisitionFrameRateEnable { get { return new BooleanName("AcquisitionFrameRateEnable", false); } }
        /// <summary>
        /// Enum names such as AcquisitionMode are read and written as text through IEnumParameter,
        /// and GetEnumEntrys lists the node's entries.
        /// </summary>
        public static IEnumName AcquisitionMode { get { return new EnumName("AcquisitionMode", false); } }
        public static IEnumName ExposureAuto { get { return new EnumName("ExposureAuto", false); } }
        public static IEnumName ExposureMode { get { return new EnumName("ExposureMode", false); } }
        /// <summary>
        /// ExposureTime is a float name and reaches IFloatParameter, whose GetMinimum, GetMaximum
        /// and GetIncrement give its range and step.
        /// </summary>
        public static IFloatName ExposureTime { get { return new FloatName("ExposureTime", false); } }
        public static IEnumName TriggerActivation { get { return new EnumName("TriggerActivation", false); } }
        public static IFloatName TriggerDelay { get { return new FloatName("TriggerDelay", false); } }
        /// <summary>
        /// TriggerMode is the name Trigger.IsOpen reads, and its entry is compared there as text.
        /// </summary>
        public static IEnumName TriggerMode { get { return new EnumName("TriggerMode", false); } }
        public static IEnumName TriggerSelector { get { return new EnumName("TriggerSelector", false); } }
        /// <summary>
        /// TriggerSource, like TriggerActivation and TriggerSelector, is an enum name, so its
        /// values are strings from the entry list rather than numbers.
        /// </summary>
        public static IEnumName TriggerSource { get { return new EnumName("TriggerSource", false); } }
        /// <summary>
        /// TriggerSoftware is a command name: it is executed on the device rather than read or
        /// written as a value.
        /// </summary>
        public static ICommandName TriggerSoftware { get { return new CommandName("TriggerSoftware", false); } }
        /// <summary>
        /// 黑白平衡相关
        /// </summary>
        public static IEnumName BlackLevelSelector { get { return new EnumName("BlackLevelSelector", false); } }
        /// <summary>
        /// BlackLevelAuto is an enum name, while the BlackLevel value beside it is an integer name.
        /// </summary>
        public static IEnumName BlackLevelAuto { get { return new EnumName("BlackLevelAuto", false); } }
        public static IIntegerName BlackLevel { get { return new IntegerName("BlackLevel", false); } }
        /// <summary>
        /// GainAuto is an enum name; the gain value itself is the float name GainRaw below.
        /// </summary>
        public static IEnumName GainAuto { get { return new EnumName("GainAuto", false); } }
        /// <summary>
        /// GainRaw is a float name while BlackLevel, Brightness and Contrast are integer names.
        /// Callers must use the accessor type that matches each name's interface.
        /// </summary>
        public static IFloatName GainRaw { get { return new FloatName("GainRaw", false); } }
        /// <summary>
        /// Gamma is a float name, read and set as a double.
        /// </summary>
        public static IFloatName Gamma { get { return new FloatName("Gamma", false); } }
        /// <summary>
        /// BalanceRatioSelector picks the colour channel, and BalanceRatio then acts on that
        /// channel, so their order matters.
        /// </summary>
        public static IEnumName BalanceRatioSelector { get { return new EnumName("BalanceRatioSelector", false); } }
        /// <summary>
        /// BalanceWhiteAuto is an enum name of its own, apart from the BalanceRatioSelector and
        /// BalanceRatio pair.
        /// </summary>
        public static IEnumName BalanceWhiteAuto { get { return new EnumName("BalanceWhiteAuto", false); } }
        public static IFloatName BalanceRatio { get { return new FloatName("BalanceRatio", false); } }
        /// <summary>
        /// 成像图像相关
        /// </summary>
        public static IStringName DeviceUserID { get { return new StringName("DeviceUserID", false); } }
        /// <summary>
        /// DeviceSerialNumber, like DeviceUserID, is a string name and comes back as an
        /// IStringParameter.
        /// </summary>
        public static IStringName DeviceSerialNumber { get { return new StringName("DeviceSerialNumber", false); } }
        /// <summary>
        /// ImageHeight, ImageWidth and the two offsets are integer names, so their values, limits
        /// and steps are Int64.
        /// </summary>
        public static IIntegerName ImageHeight { get { return new IntegerName("ImageHeight", false); } }
        public static IIntegerName ImageWidth { get { return new IntegerName("ImageWidth", false); } }
        public static IIntegerName ImageOffsetX { get { return new IntegerName("ImageOffsetX", false); } }
        public static IIntegerName ImageOffsetY { get { return new IntegerName("ImageOffsetY", false); } }
        public static IEnumName ImagePixelFormat { get { return new EnumName("ImagePixelFormat", false); } }
        /// <summary>
        /// ImageReverseX and ImageReverseY are boolean names, one per axis.
        /// </summary>
        public static IBooleanName ImageReverseX { get { return new BooleanName("ImageReverseX", false); } }
        public static IBooleanName ImageReverseY { get { return new BooleanName("ImageReverseY", false); } }
        public static IIntegerName Brightness { get { return new IntegerName("Brightness", false); } }
        public static IIntegerName Sharpness { get { return new IntegerName("Sharpness", false); } }
        /// <summary>
        /// SharpnessAuto is a boolean name and SharpnessEnable an enum name, so the two go through
        /// different accessors and SharpnessEnable is set by text.
        /// </summary>
        public static IBooleanName SharpnessAuto { get { return new BooleanName("SharpnessAuto", false); } }
        public static IEnumName SharpnessEnable { get { return new EnumName("SharpnessEnable", false); } }
        public static IIntegerName Contrast { get { return new IntegerName("Contrast", false); } }
        public static IIntegerName Hue { get { return new IntegerName("Hue", false); } }
        public static IIntegerName Saturation { get { return new IntegerName("Saturation", false); } }
        /// <summary>
        /// Each string equals its property name, as with Digitalshift and GevSCPD here;
        /// GevSCPSPacketSize further down is the one that differs.
        /// </summary>
        public static IIntegerName Digitalshift { get { return new IntegerName("Digitalshift", false); } }
        public static IIntegerName GevSCPD { get { return new IntegerName("GevSCPD", false); } }

        /// <summary>
        /// 网络状况相关
        /// </summary>
        public static IBooleanName GevCurrentIPConfigurationDHCP { get { return new BooleanName("GevCurrentIPConfigurationDHCP", false); } }
        /// <summary>
        /// The two configuration flags are boolean names. The persistent address, mask and gateway
        /// that follow are string names, so addresses are set as text.
        /// </summary>
        public static IBooleanName GevCurrentIPConfigurationPersistentIP { get { return new BooleanName("GevCurrentIPConfigurationPersistentIP", false); } }
        public static IStringName GevPersistentIPAddress { get { return new StringName("GevPersistentIPAddress", false); } }
        public static IStringName GevPersistentSubnetMask { get { return new StringName("GevPersistentSubnetMask", false); } }
        public static IStringName GevPersistentDefaultGateway { get { return new StringName("GevPersistentDefaultGateway", false); } }
        public static IBooleanName GevGVCPHeartbeatDisable { get { return new BooleanName("GevGVCPHeartbeatDisable", false); } }

        /// <summary>
        /// 相机Command
        /// </summary>
        internal static ICommandName AcquisitionStart { get { return new CommandName("AcquisitionStart", false); } }
        /// <summary>
        /// AcquisitionStop and AcquisitionStart are internal, so only code inside this library can
        /// reach these two commands; every other name is public.
        /// </summary>
        internal static ICommandName AcquisitionStop { get { return new CommandName("AcquisitionStop", false); } }

        /// <summary>
        ///  降噪相关
        /// </summary>
        public static IEnumName DenoisingMode { get { return new EnumName("DenoisingMode", false); } }
        /// <summary>
        /// Denoising and ContrastThreshold are integer names, each paired in this group with an
        /// enum name, DenoisingMode and ContrastMode.
        /// </summary>
        public static IIntegerName Denoising { get { return new IntegerName("Denoising", false); } }
        public static IEnumName ContrastMode { get { return new EnumName("ContrastMode", false); } }
        public static IIntegerName ContrastThreshold { get { return new IntegerName("ContrastThreshold", false); } }

        /// <summary>
        /// IO相关
        /// </summary>
        public static IEnumName IOLineSelector { get { return new EnumName("IOLineSelector", false); } }
        /// <summary>
        /// The IO names carry no line index in their strings, so choosing between lines rests on
        /// the two selector names in this group.
        /// </summary>
        public static IEnumName IOUserOutputSelector { get { return new EnumName("IOUserOutputSelector", false); } }
        public static IBooleanName IOUserOutputValue { get { return new BooleanName("IOUserOutputValue", false); } }
        public static IBooleanName IOLineStatus { get { return new BooleanName("IOLineStatus", false); } }
        /// <summary>
        /// IOLineStatusAll is an integer name, unlike the boolean IOLineStatus above it.
        /// </summary>
        public static IIntegerName IOLineStatusAll { get { return new IntegerName("IOLineStatusAll", false); } }
        public static IEnumName IOLineMode { get { return new EnumName("IOLineMode", false); } }
        public static IEnumName IOLineSource { get { return new EnumName("IOLineSource", false); } }
        public static IBooleanName IOLineInverter { get { return new BooleanName("IOLineInverter", false); } }
        public static IFloatName IOLineDebouncerTimeAbs { get { return new FloatName("IOLineDebouncerTimeAbs", false); } }

        /// <summary>
        /// ResultingFrameRateAbs is a float name with no enable flag beside it in this class.
        /// </summary>
        public static IFloatName ResultingFrameRateAbs { get { return new FloatName("ResultingFrameRateAbs", false); } }
        /// <summary>
        /// The string passed here, "gevSCPSPacketSize", with a lowercase first letter, names
        /// ParameterCollection's property, which reaches the device's GevSCPSPacketSize.
        /// </summary>
        public static IIntegerName GevSCPSPacketSize { get { return new IntegerName("gevSCPSPacketSize", false); } }

        /// <summary>
        /// The line-rate names sit alongside the frame-rate names; each is enabled by its own
        /// boolean flag.
        /// </summary>
        public static IFloatName AcquisitionLineRate { get { return new FloatName("AcquisitionLineRate", false); } }
        /// <summary>
        /// AcquisitionLineRateEnable is a boolean name and AcquisitionLineRate a float name.
        /// </summary>
        public static IBooleanName AcquisitionLineRateEnable { get { return new BooleanName("AcquisitionLineRateEnable", false); } }
        public static IEnumName LineDetectionLevel { get { return new EnumName("LineDetectionLevel", false); } }
        /// <summary>
        /// LineDebouncingPeriod, like IOLineDebouncerTimeAbs, is a float name; LineDetectionLevel
        /// is an enum name.
        /// </summary>
        public static IFloatName LineDebouncingPeriod { get { return new FloatName("LineDebouncingPeriod", false); } }
    }
}
