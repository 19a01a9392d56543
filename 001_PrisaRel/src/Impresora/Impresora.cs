/*
 * Sends a text receipt, an optional logo image and, in the second overload, an optional QR payload
 * to a paired Bluetooth printer that it finds by device name. Each call opens its own RFCOMM
 * socket, writes every buffer in 64-byte pieces with short pauses between them, and then closes
 * the socket and the adapter wrapper in a finally block. The assembly attribute registers the
 * class with Xamarin.Forms DependencyService, so shared code can reach it through IImpresora.
 * Results come back as msgRet numbers. Inside each method, -1 marks "no error yet" and becomes
 * sucess at the end.
 */
using System;
using System.Linq;
using System.Text;
using Android.Bluetooth;
using Android.Widget;
using Xamarin.Forms;

[assembly: Dependency(typeof(PrisaRel.Impresora.Impresora))]
namespace PrisaRel.Impresora
{
    /// <summary>
    /// Both overloads repeat the same connect, send and cleanup sequence, so a change to one
    /// usually has to be made in the other as well.
    /// </summary>
    class Impresora : IImpresora
    {
        /// <summary>
        /// Returns 2 (sucess) when every write succeeded. It returns 1 when sending the logo or
        /// text throws, and also when the matched device has an empty address. It returns 0 when
        /// finding the device, connecting, or the closing newline write fails.
        /// </summary>
        public int PrintText(String mensaje, string Print, Byte[] logo)
        {
            byte[] size = { 0x1b, 0x40 };
            byte[] font_type_A = { 0x1d, 0x2a, 0x00, 0x00 };
            byte[] bold = { 0x1d, 0x2f, 0x00 };
            byte[] bstBYTE = { 0x1D, 0x56, 0x01 };
            BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            BluetoothSocket bluetoothSocket = null;
            Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
            BluetoothDevice BluetoothDevice = null;
            System.IO.Stream mmOutputStream = null;
            int Resultado = -1;
            try
            {
                // Find returns null when no bonded device has the name given in Print. Reading
                // Address then throws, and the outer catch sets conectionERROR (0). When several
                // bonded devices share a name, the first match is used.
                string macAddress = bluetoothAdapter.BondedDevices.ToList().Find(x => x.Name == Print).Address;
                if (string.IsNullOrEmpty(macAddress))
                {
                    // Returns 1 directly, which skips the final -1 to sucess mapping. The finally
                    // block still runs and disposes the adapter.
                    return Resultado = 1;
                }
                if (!bluetoothAdapter.IsEnabled)
                {
                    if (!(bluetoothAdapter.IsEnabled))
                    {
                        bluetoothAdapter.Enable();
                    }

                }
                BluetoothDevice = bluetoothAdapter.GetRemoteDevice(macAddress);
                bluetoothSocket = BluetoothDevice.CreateInsecureRfcommSocketToServiceRecord(uuid);
                // Resultado holds conectionERROR while Connect blocks and is reset to the -1
                // marker once Connect returns. If Connect throws, the outer catch sets the same
                // value.
                if (!bluetoothSocket.IsConnected)
                {
                    Resultado = (int)msgRet.conectionERROR;
                    bluetoothSocket.Connect();
                    Resultado = -1;
                }
                if (bluetoothSocket.IsConnected)
                {
                    System.Threading.Thread.Sleep(200);
                    try
                    {
                        int maxPacket = 64;
                        // The logo is sent only when a logo was supplied and the app property
                        // LogoImpresora is anything other than the string SI. object.Equals
                        // compares the stored object with that string by value.
                        if (!object.Equals(Application.Current.Properties["LogoImpresora"], "SI") && logo != null)
                        {
                            foreach (byte[] data in new[] { logo })
                            {
                                int offset = 0;
                                while (offset < data.Length)
                                {
                                    // For example, a 150-byte buffer is written as 64, 64 and 22
                                    // bytes. The offset advances 0, 64, 128, 192 and the loop then
                                    // stops, with a 15 ms pause after each write.
                                    int length = Math.Min(maxPacket, data.Length - offset);
                                    bluetoothSocket.OutputStream.Write(data, offset, length);
                                    System.Threading.Thread.Sleep(15);
                                    offset += maxPacket;
                                }
                            }
                           // The size command bytes follow the last logo chunk here, and they
                           // follow the text again below.
                           bluetoothSocket.OutputStream.Write(size, 0, size.Length);
                        }
                        // ASCII encoding turns any character outside 0–127, such as an accented
                        // letter, into '?', so the printer receives only single-byte characters.
                        byte[] utf8Bytes = Encoding.ASCII.GetBytes(mensaje);

                        int offset2 = 0;
                        while (offset2 < utf8Bytes.Length)
                        {
                            int length = Math.Min(maxPacket, utf8Bytes.Length - offset2);
                            bluetoothSocket.OutputStream.Write(utf8Bytes, offset2, length);
                            System.Threading.Thread.Sleep(15);
                            offset2 += maxPacket;
                        }
                        bluetoothSocket.OutputStream.Write(size, 0, size.Length);
                    }
                    catch (Exception ex)
                    {
                        // The send failure is recorded, but the finally block below still writes
                        // the trailing newlines. If that write throws, the outer catch replaces
                        // sendERROR with conectionERROR.
                        Resultado = (int)msgRet.sendERROR;
                    }
                    finally
                    {
                        byte[] mensajeBytes1 = Encoding.ASCII.GetBytes("\n\n");
                        bluetoothSocket.OutputStream.Write(mensajeBytes1, 0, mensajeBytes1.Length);
                        bluetoothSocket.OutputStream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Resultado = (int)msgRet.conectionERROR;
            }
            finally
            {
                if (mmOutputStream != null)
                {
                    mmOutputStream.Close();
                    mmOutputStream.Dispose();
                }
                bluetoothAdapter.Dispose();
                // The socket is closed on every path, so each print opens a fresh connection.
                if (bluetoothSocket != null)
                {
                    bluetoothSocket.Close();
                    bluetoothSocket.Dispose();
                }
            }
            // Only the -1 marker maps to sucess. Any error code set earlier is returned unchanged.
            if (Resultado == -1) Resultado = (int)msgRet.sucess;
            return Resultado;
        }

        /// <summary>
        /// Follows the same flow as the first overload, with two differences. After the text it
        /// writes two newlines and then the QR bytes. It also has no inner finally, so nothing is
        /// written after a send failure and the stream is never flushed explicitly.
        /// </summary>
        public int PrintText(string mensaje, string Print, Byte[] logo, Byte[] QR)
        {
            byte[] size = { 0x1b, 0x40 };
            byte[] font_type_A = { 0x1d, 0x2a, 0x00, 0x00 };
            byte[] bold = { 0x1d, 0x2f, 0x00 };
            byte[] bstBYTE = { 0x1D, 0x56, 0x01 };
            BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            BluetoothSocket bluetoothSocket = null;
            Java.Util.UUID uuid = Java.Util.UUID.FromString("00001101-0000-1000-8000-00805F9B34FB");
            BluetoothDevice BluetoothDevice = null;
            System.IO.Stream mmOutputStream = null;
            int Resultado = -1; 

            try
            {
                // As in the first overload, an unknown printer name gives a null Find result, and
                // the method returns conectionERROR.
                string macAddress = bluetoothAdapter.BondedDevices.ToList().Find(x => x.Name == Print).Address;
                if (string.IsNullOrEmpty(macAddress))
                {
                    return Resultado = 1;
                }
                if (!bluetoothAdapter.IsEnabled)
                {
                    if (!(bluetoothAdapter.IsEnabled))
                    {
                        bluetoothAdapter.Enable();
                    }

                }
                BluetoothDevice = bluetoothAdapter.GetRemoteDevice(macAddress);
                bluetoothSocket = BluetoothDevice.CreateInsecureRfcommSocketToServiceRecord(uuid);
                if (!bluetoothSocket.IsConnected)
                {
                    Resultado = (int)msgRet.conectionERROR;
                    bluetoothSocket.Connect();
                    Resultado = -1;
                }
                if (bluetoothSocket.IsConnected)
                {
                    System.Threading.Thread.Sleep(200);
                    try
                    {
                        int maxPacket = 64;
                        if (!object.Equals(Application.Current.Properties["LogoImpresora"], "SI") && logo != null)
                        {                          
                            foreach (byte[] data in new[] { logo})
                            {
                                int offset = 0;
                                while (offset < data.Length)
                                {
                                    int length = System.Math.Min(maxPacket, data.Length - offset);
                                    bluetoothSocket.OutputStream.Write(data, offset, length);
                                    System.Threading.Thread.Sleep(15);
                                    offset += maxPacket;
                                }                                
                            }                          
                            bluetoothSocket.OutputStream.Write(size, 0, size.Length);
                        }

                        // The text gets no size command of its own here. The next bytes sent are
                        // the two newlines below.
                        byte[] utf8Bytes = Encoding.ASCII.GetBytes(mensaje);

                        int offset2 = 0;
                        while (offset2 < utf8Bytes.Length)
                        {
                            int length = Math.Min(maxPacket, utf8Bytes.Length - offset2);
                            bluetoothSocket.OutputStream.Write(utf8Bytes, offset2, length);

                            System.Threading.Thread.Sleep(15);
                            offset2 += maxPacket;
 
                        }

                        byte[] mensajeBytes = Encoding.ASCII.GetBytes("\n\n");
                        bluetoothSocket.OutputStream.Write(mensajeBytes, 0, mensajeBytes.Length);

                        // When QR is null, the output ends with the two newlines after the text.
                        // Otherwise the QR bytes are chunked exactly like the logo and followed by
                        // two more newlines and the size command.
                        if (QR != null)
                        {
                            foreach (byte[] data in new[] { QR })
                            {
                                int offset = 0;
                                while (offset < data.Length)
                                {
                                    int length = System.Math.Min(maxPacket, data.Length - offset);                                   
                                    bluetoothSocket.OutputStream.Write(data, offset, length);

                                    System.Threading.Thread.Sleep(15);
                                    offset += maxPacket;
                                }
                            }

                            byte[] mensajeBytes1 = Encoding.ASCII.GetBytes("\n\n");
                            bluetoothSocket.OutputStream.Write(mensajeBytes1, 0, mensajeBytes1.Length);                            
                            bluetoothSocket.OutputStream.Write(size, 0, size.Length);
                        }


                    }
                    catch (Exception ex)
                    {
                        // Unlike the first overload, no further bytes are written after this
                        // failure, and the method returns sendERROR (1).
                        Resultado = (int)msgRet.sendERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                Resultado = (int)msgRet.conectionERROR;
            }
          
            finally
            {
                if (mmOutputStream != null)
                {
                    mmOutputStream.Close();
                    mmOutputStream.Dispose();
                }
                bluetoothAdapter.Dispose();
                if (bluetoothSocket != null)
                {
                    bluetoothSocket.Close();
                    bluetoothSocket.Dispose();
                }
            }
            if (Resultado == -1) Resultado = (int)msgRet.sucess;
            return Resultado;
        }

        /// <summary>
        /// These are the numeric results callers see. The internal -1 marker is never returned,
        /// because it is mapped to sucess just before each return.
        /// </summary>
        enum msgRet
        {
            conectionERROR = 0,
            sendERROR = 1,
            sucess = 2
        }

    }
}
