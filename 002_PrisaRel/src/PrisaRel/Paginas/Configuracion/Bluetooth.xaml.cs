/*
 * Lets the user scan for nearby Bluetooth LE devices, then picks one and saves its name in secure
 * storage under "Impresora". The scan fills a shared collection that is bound to DevicesList, so
 * devices appear in the list as they are found. Picking an entry from that list stops the scan
 * before the name is stored.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Configuracion {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Bluetooth : ContentPage  {
        IAdapter adapter;
        IBluetoothLE bluetoothBLE;
        ObservableCollection<IDevice> list;
        IDevice device;

        public Bluetooth()
        {
            InitializeComponent();
            this.bluetoothBLE = CrossBluetoothLE.Current;
            this.adapter = CrossBluetoothLE.Current.Adapter;
            this.list = new ObservableCollection<IDevice>();
            // Binding the collection here means every later Add or Clear updates the visible list.
            this.DevicesList.ItemsSource = this.list;
        }

        async void searchDevice(object sender, EventArgs e)
        {

            // Returning before the Clear below keeps the results of any earlier scan on screen.
            if (this.bluetoothBLE.State == Plugin.BLE.Abstractions.Contracts.BluetoothState.Off)
            {
                await DisplayAlert("Atencion", "Bluetooth desactivado.", "OK");
                return;
            }

            this.list.Clear();
            // The value is in milliseconds, so each scan runs for 10 seconds unless it is stopped
            // earlier.
            this.adapter.ScanTimeout = 10000;
            this.adapter.ScanMode = ScanMode.LowLatency;
            this.adapter.DeviceDiscovered += (obj, a) =>
            {

                // Unnamed devices are left out because only the name is saved later, and a device
                // already in the list is not added twice.
                if (!this.list.Contains(a.Device) && !string.IsNullOrEmpty(a.Device.Name))
                {
                    this.list.Add(a.Device);
                }

            };
            await this.adapter.StartScanningForDevicesAsync();
        }


        private async void DevicesList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // SelectedItem may be null when the selection is cleared; nothing is asked then.
            this.device = this.DevicesList.SelectedItem as IDevice;
            if (this.device == null) return;

          bool answer   = await DisplayAlert("AVISO", "¿Desea seleccionar este dispositivo?", "Conectar", "Cancelar");
            if (answer == false) return;

           

            // Stopping first keeps further discoveries from changing the list after the choice is
            // made.
            await this.adapter.StopScanningForDevicesAsync();

            try
            {
                // Only the name is kept, so a later lookup must match devices by name.
                await SecureStorage.SetAsync("Impresora", device.Name);
                await DisplayAlert("Información", "Impresora seleccionada correctamente", "OK");
            }

            catch (DeviceConnectionException ex)

            {
                await DisplayAlert("Error", ex.Message, "OK");
                return;
            }



        }
    }
}
