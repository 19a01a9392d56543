// Stand-in for the Plugin.BLE package (not served here): the phone's Bluetooth.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        /// <summary>The devices the phone finds when it scans.</summary>
        public static List<NativeBluetoothDevice> Devices { get; } = new List<NativeBluetoothDevice>();

        /// <summary>Whether Bluetooth is switched on (State On/Off).</summary>
        public static bool IsOn { get; set; } = true;

        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    internal class BluetoothLE : IBluetoothLE
    {
        public BluetoothState State => CrossBluetoothLE.IsOn ? BluetoothState.On : BluetoothState.Off;
        public IAdapter Adapter { get; } = new Adapter();
    }

    /// <summary>What a scan finds, as Android's BluetoothDevice shows it (name and address).</summary>
    public class NativeBluetoothDevice
    {
        public NativeBluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }
        public string Address { get; }
    }

    internal class Device : IDevice
    {
        public Device(NativeBluetoothDevice native)
        {
            NativeDevice = native;
            Name = native.Name;
        }

        public string Name { get; }
        public object NativeDevice { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A scan finds, at once, each device the phone lists (none while Bluetooth is off) and
    /// raises DeviceDiscovered for it; then the scan is over.
    /// </summary>
    internal class Adapter : IAdapter
    {
        private readonly List<IDevice> discovered = new List<IDevice>();
        private bool scanning;

        public int ScanTimeout { get; set; } = 10000;
        public ScanMode ScanMode { get; set; } = ScanMode.Balanced;
        public IReadOnlyList<IDevice> DiscoveredDevices => discovered.ToArray();

        public event System.EventHandler<DeviceEventArgs> DeviceDiscovered;

        public Task StartScanningForDevicesAsync()
        {
            discovered.Clear();
            if (!CrossBluetoothLE.IsOn)
                return Task.CompletedTask;
            scanning = true;
            foreach (var native in CrossBluetoothLE.Devices.ToArray())
            {
                if (!scanning)
                    break;
                var device = new Device(native);
                discovered.Add(device);
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
            }
            scanning = false;
            return Task.CompletedTask;
        }

        public Task StopScanningForDevicesAsync()
        {
            scanning = false;
            return Task.CompletedTask;
        }
    }
}
