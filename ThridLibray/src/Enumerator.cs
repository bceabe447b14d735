using System;
using System.Collections.Generic;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Lists the cameras the SDK discovers and hands out a device for one of them.
    /// </summary>
    public class Enumerator
    {
        /// <summary>
        /// A camera is listed when its type's flag (1 shifted by its SDK type) is in deviceTypes.
        /// </summary>
        public static List<IDeviceInfo> EnumerateDevices(uint deviceTypes = DeviceType.DEVICE_TYPE_ALL)
        {
            List<IDeviceInfo> infos = new List<IDeviceInfo>();
            foreach (CLC_Camera camera in CLC_Camera.discovery())
            {
                DeviceInfo info = new DeviceInfo(camera.getKey(), camera.getName(), 1u << camera.getType());
                if ((info.DeviceType & deviceTypes) != 0)
                {
                    infos.Add(info);
                }
            }
            return infos;
        }

        /// <summary>
        /// Null when no discovered camera has the key.
        /// </summary>
        public static IDeviceInfo getDeviceInfoByKey(string key)
        {
            return EnumerateDevices().Find(info => info.Key == key);
        }

        public static IDevice GetDeviceByIndex(int index)
        {
            return new Device(CLC_Camera.discovery()[index]);
        }

        /// <summary>
        /// Null when no discovered camera has the key.
        /// </summary>
        public static IDevice GetDeviceByKey(string key)
        {
            CLC_Camera camera = Array.Find(CLC_Camera.discovery(), c => c.getKey() == key);
            if (camera == null)
            {
                return null;
            }
            return new Device(camera);
        }
    }

    class DeviceInfo : IDeviceInfo
    {
        private string m_key;
        private string m_name;
        private uint m_type;

        public DeviceInfo(string key, string name, uint type)
        {
            m_key = key;
            m_name = name;
            m_type = type;
        }

        public virtual string Key { get { return m_key; } }
        public virtual string Name { get { return m_name; } }
        public virtual uint DeviceType { get { return m_type; } }
    }
}
