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
        public static IIntegerName AcquisitionFrameCount { get { return new IntegerName("AcquisitionFrameCount"); } }
        /// <summary>
        /// Every property builds a new name object on each read and nothing is cached, so two reads
        /// of the same property give two separate instances.
        /// </summary>
        public static IFloatName AcquisitionFrameRate { get { return new FloatName("AcquisitionFrameRate"); } }
        public static IBooleanName AcquisitionFrameRateEnable { get { return new BooleanName("AcquisitionFrameRateEnable"); } }
        public static IEnumName AcquisitionMode { get { return new EnumName("AcquisitionMode"); } }
        public static IEnumName ExposureAuto { get { return new EnumName("ExposureAuto"); } }
        public static IEnumName ExposureMode { get { return new EnumName("ExposureMode"); } }
        public static IFloatName ExposureTime { get { return new FloatName("ExposureTime"); } }
        public static IEnumName TriggerActivation { get { return new EnumName("TriggerActivation"); } }
        public static IFloatName TriggerDelay { get { return new FloatName("TriggerDelay"); } }
        public static IEnumName TriggerMode { get { return new EnumName("TriggerMode"); } }
        public static IEnumName TriggerSelector { get { return new EnumName("TriggerSelector"); } }
        public static IEnumName TriggerSource { get { return new EnumName("TriggerSource"); } }
        /// <summary>
        /// TriggerSoftware is a command name: it is executed on the device rather than read or
        /// written as a value.
        /// </summary>
        public static ICommandName TriggerSoftware { get { return new CommandName("TriggerSoftware"); } }
        /// <summary>
        /// 黑白平衡相关
        /// </summary>
        public static IEnumName BlackLevelSelector { get { return new EnumName("BlackLevelSelector"); } }
        public static IEnumName BlackLevelAuto { get { return new EnumName("BlackLevelAuto"); } }
        public static IIntegerName BlackLevel { get { return new IntegerName("BlackLevel"); } }
        public static IEnumName GainAuto { get { return new EnumName("GainAuto"); } }
        /// <summary>
        /// GainRaw is a float name while BlackLevel, Brightness and Contrast are integer names.
        /// Callers must use the accessor type that matches each name's interface.
        /// </summary>
        public static IFloatName GainRaw { get { return new FloatName("GainRaw"); } }
        public static IFloatName Gamma { get { return new FloatName("Gamma"); } }
        /// <summary>
        /// BalanceRatioSelector picks the colour channel, and BalanceRatio then acts on that
        /// channel, so their order matters.
        /// </summary>
        public static IEnumName BalanceRatioSelector { get { return new EnumName("BalanceRatioSelector"); } }
        public static IEnumName BalanceWhiteAuto { get { return new EnumName("BalanceWhiteAuto"); } }
        public static IFloatName BalanceRatio { get { return new FloatName("BalanceRatio"); } }
        /// <summary>
        /// 成像图像相关
        /// </summary>
        public static IStringName DeviceUserID { get { return new StringName("DeviceUserID"); } }
        public static IStringName DeviceSerialNumber { get { return new StringName("DeviceSerialNumber"); } }
        public static IIntegerName ImageHeight { get { return new IntegerName("ImageHeight"); } }
        public static IIntegerName ImageWidth { get { return new IntegerName("ImageWidth"); } }
        public static IIntegerName ImageOffsetX { get { return new IntegerName("ImageOffsetX"); } }
        public static IIntegerName ImageOffsetY { get { return new IntegerName("ImageOffsetY"); } }
        public static IEnumName ImagePixelFormat { get { return new EnumName("ImagePixelFormat"); } }
        public static IBooleanName ImageReverseX { get { return new BooleanName("ImageReverseX"); } }
        public static IBooleanName ImageReverseY { get { return new BooleanName("ImageReverseY"); } }
        public static IIntegerName Brightness { get { return new IntegerName("Brightness"); } }
        public static IIntegerName Sharpness { get { return new IntegerName("Sharpness"); } }
        public static IBooleanName SharpnessAuto { get { return new BooleanName("SharpnessAuto"); } }
        public static IEnumName SharpnessEnable { get { return new EnumName("SharpnessEnable"); } }
        public static IIntegerName Contrast { get { return new IntegerName("Contrast"); } }
        public static IIntegerName Hue { get { return new IntegerName("Hue"); } }
        public static IIntegerName Saturation { get { return new IntegerName("Saturation"); } }
        public static IIntegerName Digitalshift { get { return new IntegerName("Digitalshift"); } }
        public static IIntegerName GevSCPD { get { return new IntegerName("GevSCPD"); } }

        /// <summary>
        /// 网络状况相关
        /// </summary>
        public static IBooleanName GevCurrentIPConfigurationDHCP { get { return new BooleanName("GevCurrentIPConfigurationDHCP"); } }
        public static IBooleanName GevCurrentIPConfigurationPersistentIP { get { return new BooleanName("GevCurrentIPConfigurationPersistentIP"); } }
        public static IStringName GevPersistentIPAddress { get { return new StringName("GevPersistentIPAddress"); } }
        public static IStringName GevPersistentSubnetMask { get { return new StringName("GevPersistentSubnetMask"); } }
        public static IStringName GevPersistentDefaultGateway { get { return new StringName("GevPersistentDefaultGateway"); } }
        public static IBooleanName GevGVCPHeartbeatDisable { get { return new BooleanName("GevGVCPHeartbeatDisable"); } }

        /// <summary>
        /// 相机Command
        /// </summary>
        internal static ICommandName AcquisitionStart { get { return new CommandName("AcquisitionStart"); } }
        internal static ICommandName AcquisitionStop { get { return new CommandName("AcquisitionStop"); } }

        /// <summary>
        ///  降噪相关
        /// </summary>
        public static IEnumName DenoisingMode { get { return new EnumName("DenoisingMode"); } }
        public static IIntegerName Denoising { get { return new IntegerName("Denoising"); } }
        public static IEnumName ContrastMode { get { return new EnumName("ContrastMode"); } }
        public static IIntegerName ContrastThreshold { get { return new IntegerName("ContrastThreshold"); } }

        /// <summary>
        /// IO相关
        /// </summary>
        public static IEnumName IOLineSelector { get { return new EnumName("IOLineSelector"); } }
        public static IEnumName IOUserOutputSelector { get { return new EnumName("IOUserOutputSelector"); } }
        public static IBooleanName IOUserOutputValue { get { return new BooleanName("IOUserOutputValue"); } }
        public static IBooleanName IOLineStatus { get { return new BooleanName("IOLineStatus"); } }
        public static IIntegerName IOLineStatusAll { get { return new IntegerName("IOLineStatusAll"); } }
        public static IEnumName IOLineMode { get { return new EnumName("IOLineMode"); } }
        public static IEnumName IOLineSource { get { return new EnumName("IOLineSource"); } }
        public static IBooleanName IOLineInverter { get { return new BooleanName("IOLineInverter"); } }
        public static IFloatName IOLineDebouncerTimeAbs { get { return new FloatName("IOLineDebouncerTimeAbs"); } }

        public static IFloatName ResultingFrameRateAbs { get { return new FloatName("ResultingFrameRateAbs"); } }
        /// <summary>
        /// The device is addressed by the string passed here, "gevSCPSPacketSize", with a lowercase
        /// first letter, not by the property name.
        /// </summary>
        public static IIntegerName GevSCPSPacketSize { get { return new IntegerName("gevSCPSPacketSize"); } }

        /// <summary>
        /// The line-rate names sit alongside the frame-rate names; each is enabled by its own
        /// boolean flag.
        /// </summary>
        public static IFloatName AcquisitionLineRate { get { return new FloatName("AcquisitionLineRate"); } }
        public static IBooleanName AcquisitionLineRateEnable { get { return new BooleanName("AcquisitionLineRateEnable"); } }
        public static IEnumName LineDetectionLevel { get { return new EnumName("LineDetectionLevel"); } }
        public static IFloatName LineDebouncingPeriod { get { return new FloatName("LineDebouncingPeriod"); } }
    }
}
