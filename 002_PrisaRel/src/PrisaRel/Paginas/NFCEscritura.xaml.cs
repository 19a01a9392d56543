/*
 * Shows on the IsConnected switch whether an NFC tag is in range, and on a click writes the
 * EntryNFC text to the tag. The NFC service is fetched from the DependencyService when the page is
 * built, and its connect and disconnect events set the switch.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NFCEscritura : ContentPage
    {
        readonly Poz1.NFCForms.Abstract.INfcForms device;

        public NFCEscritura()
        {
            InitializeComponent();
            device = DependencyService.Get<Poz1.NFCForms.Abstract.INfcForms>();
            device.TagConnected += device_TagConnected;
            device.TagDisconnected += device_TagDisconnected;
        }

        void device_TagDisconnected(object sender, Poz1.NFCForms.Abstract.NfcFormsTag e)
        {
            IsConnected.IsToggled = false;
        }

        void device_TagConnected(object sender, Poz1.NFCForms.Abstract.NfcFormsTag e)
        {
            IsConnected.IsToggled = true;
        }

        void HandleClicked(object sender, EventArgs e)
        {
            var record = new NdefLibrary.Ndef.NdefTextRecord
            {

                Text = EntryNFC.Text,
                TextEncoding = NdefLibrary.Ndef.NdefTextRecord.TextEncodingType.Utf8,
                LanguageCode = "es"
            };

            // The collection initializer adds the record, so the message holds exactly one text
            // record.
            var message = new NdefLibrary.Ndef.NdefMessage { record };

            try
            {
                device.WriteTag(message);
            }
            catch (Exception ex)
            {
                // Any exception from the write is shown as an alert with its message.
                DisplayAlert("Error", ex.Message, "OK");
            }
        }
    }
}
