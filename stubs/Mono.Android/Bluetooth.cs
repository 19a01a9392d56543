// Stand-in for Mono.Android's Android.Bluetooth classic (RFCOMM) API and Java.Util.UUID. The phone stand-in lists
// the paired devices (BluetoothAdapter.Paired) and switches Bluetooth (BluetoothAdapter.Enabled); a connected
// socket's OutputStream appends every byte written to <DataFolder>/printer-<device name>.bin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Java.Util
{
    public sealed class UUID
    {
        readonly Guid _value;
        UUID(Guid value) { _value = value; }

        public static UUID FromString(string uuid) => new UUID(Guid.Parse(uuid));

        public override string ToString() => _value.ToString();
        public override bool Equals(object obj) => obj is UUID u && u._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
}

namespace Java.IO
{
    /// <summary>Java's IOException, thrown by a socket that cannot connect.</summary>
    public class IOException : System.IO.IOException
    {
        public IOException(string message) : base(message) { }
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : IDisposable
    {
        // ---- hooks for the phone stand-in ----

        /// <summary>Names of the paired (bonded) devices. Each gets a made-up MAC derived from its name.</summary>
        public static List<string> Paired { get; set; } = new List<string>();

        /// <summary>Whether Bluetooth is on. Enable() turns it on, as the user accepting the system prompt.</summary>
        public static bool Enabled { get; set; } = true;

        /// <summary>Folder receiving printer-&lt;name&gt;.bin files; null = the current directory.</summary>
        public static string DataFolder { get; set; }

        /// <summary>The made-up MAC address of a device name: 6 bytes of its SHA-256, as AA:BB:CC:DD:EE:FF.</summary>
        public static string AddressOf(string name)
        {
            var h = SHA256.HashData(Encoding.UTF8.GetBytes(name ?? ""));
            return string.Join(":", h.Take(6).Select(b => b.ToString("X2")));
        }

        internal static string NameOf(string address) =>
            (Paired ?? new List<string>()).FirstOrDefault(n => string.Equals(AddressOf(n), address, StringComparison.OrdinalIgnoreCase));

        internal static string FileOf(string deviceName)
        {
            var safe = new string((deviceName ?? "").Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return Path.Combine(DataFolder ?? Directory.GetCurrentDirectory(), "printer-" + safe + ".bin");
        }

        // ---- Android API ----

        BluetoothAdapter() { }

        /// <summary>The phone's adapter (this stand-in always has one).</summary>
        public static BluetoothAdapter DefaultAdapter => new BluetoothAdapter();

        public bool IsEnabled => Enabled;

        /// <summary>Turns Bluetooth on; returns true when the request was accepted.</summary>
        public bool Enable()
        {
            Enabled = true;
            return true;
        }

        /// <summary>The bonded devices (empty while Bluetooth is off, as on Android).</summary>
        public ICollection<BluetoothDevice> BondedDevices =>
            Enabled ? (Paired ?? new List<string>()).Select(n => new BluetoothDevice(n, AddressOf(n))).ToList()
                    : new List<BluetoothDevice>();

        public BluetoothDevice GetRemoteDevice(string address)
        {
            if (address == null) throw new ArgumentNullException(nameof(address));
            return new BluetoothDevice(NameOf(address), address);
        }

        public void Dispose() { }
    }

    public sealed class BluetoothDevice
    {
        internal BluetoothDevice(string name, string address) { Name = name; Address = address; }

        /// <summary>Null for an address no paired device has.</summary>
        public string Name { get; }
        public string Address { get; }

        public BluetoothSocket CreateInsecureRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(this);

        public override string ToString() => Address;
    }

    public sealed class BluetoothSocket : IDisposable
    {
        readonly BluetoothDevice _device;
        Stream _output;

        internal BluetoothSocket(BluetoothDevice device) { _device = device; }

        public bool IsConnected { get; private set; }

        /// <summary>Connects to the device; throws a Java IOException when Bluetooth is off or the device is not paired.</summary>
        public void Connect()
        {
            if (!BluetoothAdapter.Enabled)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1 (Bluetooth is off)");
            var name = BluetoothAdapter.NameOf(_device.Address);
            if (name == null)
                throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1 (no paired device " + _device.Address + ")");
            IsConnected = true;
        }

        /// <summary>What is written goes to the printer's file, appended.</summary>
        public Stream OutputStream
        {
            get
            {
                if (!IsConnected) throw new Java.IO.IOException("socket not connected");
                return _output ??= new PrinterStream(BluetoothAdapter.FileOf(BluetoothAdapter.NameOf(_device.Address) ?? _device.Address));
            }
        }

        public void Close()
        {
            IsConnected = false;
            _output?.Dispose();
            _output = null;
        }

        public void Dispose() => Close();
    }

    /// <summary>Write-only stream appending each write to a file (opened per write, so the file is always complete).</summary>
    sealed class PrinterStream : Stream
    {
        readonly string _path;
        bool _closed;
        public PrinterStream(string path) { _path = path; }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_closed) throw new Java.IO.IOException("socket closed");
            var dir = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            using var f = new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            f.Write(buffer, offset, count);
        }

        public override void Flush() { }
        protected override void Dispose(bool disposing) { _closed = true; base.Dispose(disposing); }
        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => !_closed;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
