// Stand-in for the Plugin.BLE package (not served here): only the members this app calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum BluetoothState
    {
        On,
        Off
    }

    public interface IBluetoothLE
    {
        BluetoothState State { get; }
        IAdapter Adapter { get; }
    }

    public interface IDevice
    {
        string Name { get; }
        /// <summary>The platform's device (on Android a BluetoothDevice, here a NativeBluetoothDevice).</summary>
        object NativeDevice { get; }
    }

    public interface IAdapter
    {
        /// <summary>Milliseconds a scan lasts at most.</summary>
        int ScanTimeout { get; set; }
        ScanMode ScanMode { get; set; }
        IReadOnlyList<IDevice> DiscoveredDevices { get; }

        event System.EventHandler<DeviceEventArgs> DeviceDiscovered;

        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : System.Exception
    {
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    // The app imports this namespace without using anything from it.
    internal static class NamespaceMarker
    {
    }
}
