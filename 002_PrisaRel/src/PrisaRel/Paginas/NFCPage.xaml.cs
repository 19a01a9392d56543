/*
 * Shows the state of a scanned NFC tag on the page and displays the first readable NDEF record.
 * When a tag arrives, HandleNewTag sets the writeable and NDEF-supported switches, then passes the
 * tag's message to readNDEFMEssage, which turns Smart Poster, URI and text records into display
 * strings in message order. Only the first string reaches the label. The connect and disconnect
 * handlers keep the IsConnected switch in step with the tag's presence.
 */
namespace PrisaRel.Paginas
{
    using Poz1.NFCForms.Abstract;
    using NdefLibrary.Ndef;
    using System;
    using System.Collections.ObjectModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NFCPage : ContentPage
    {

        public NFCPage()
        {
            InitializeComponent();
        }
        void device_TagDisconnected(object sender, NfcFormsTag e)
        {
            this.IsConnected.IsToggled = false;
        }

        void device_TagConnected(object sender, NfcFormsTag e)
        {
            this.IsConnected.IsToggled = true;
        }

        void HandleClicked(object sender, EventArgs e)
        {
            NdefTextRecord writeRecord = new NdefTextRecord();
            writeRecord.Text = this.EntryNFC.Text;
            writeRecord.TextEncoding = NdefTextRecord.TextEncodingType.Utf8;
            writeRecord.LanguageCode = "es";

            NdefMessage message = new NdefMessage();
            message.Add(writeRecord);
        }

        private ObservableCollection<string> readNDEFMEssage(NdefMessage message)
        {
            ObservableCollection<string> records = new ObservableCollection<string>();

            // A null message yields an empty collection, so HandleNewTag shows its fallback text
            // instead of failing on the loop.
            if (message == null)
            {
                return records;
            }


            foreach (NdefRecord record in message)
            {
                // The three type checks are independent, so a record matching none of them adds
                // nothing. A Smart Poster adds four strings, so a message that starts with one
                // shows its "URI: " line.
                if (record.CheckSpecializedType(false) == typeof(NdefSpRecord))
                {
                    NdefSpRecord spRecord = new NdefSpRecord(record);
                    records.Add("URI: " + spRecord.Uri);
                    records.Add("Titles: " + spRecord.TitleCount().ToString());
                    // This guards against a poster with zero titles by using an empty string
                    // instead of indexing Titles[0].
                    records.Add("1. Title: " + (spRecord.TitleCount() > 0 ? spRecord.Titles[0].Text : string.Empty));
                    records.Add("Action set: " + spRecord.ActionInUse().ToString());
                }
                if (record.CheckSpecializedType(false) == typeof(NdefUriRecord))
                {
                    NdefUriRecord uriRecord = new NdefUriRecord(record);
                    // URI records share the "Text: " prefix with text records, so the label cannot
                    // tell the two apart.
                    records.Add("Text: " + uriRecord.Uri);
                }
                if (record.CheckSpecializedType(false) == typeof(NdefTextRecord))
                {
                    NdefTextRecord textRecord = new NdefTextRecord(record);
                    records.Add("Text: " + textRecord.Text);
                }
            }

            return records;
        }

        void HandleNewTag(object sender, NfcFormsTag e)
        {
           

            this.IsWriteable.IsToggled = e.IsWriteable;
            this.IsNDEFSupported.IsToggled = e.IsNdefSupported;

            // When the tag lacks NDEF support, the label keeps whatever text it showed before.
            if (e.IsNdefSupported)
            {
                var records = this.readNDEFMEssage(e.NdefMessage);

                // Only the first entry is shown. For example, a message holding text "hola"
                // followed by a URI shows "Text: hola".
                if (records.Count > 0)
                {
                    lblNFC.Text = records[0];
                }
                else
                {
                     lblNFC.Text = "No hay etiquetas";

                }
            }
        }
    }
}
