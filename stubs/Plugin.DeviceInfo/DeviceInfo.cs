// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): only the members this app calls.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        /// <summary>The device's unique id.</summary>
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        /// <summary>The phone's id; a new one for each run unless the phone sets it.</summary>
        public static string DeviceId { get; set; } = Guid.NewGuid().ToString();

        public string Id => DeviceId;
    }
}
