// Stand-in for the Poz1.NFCForms package (not served here): only the members this app calls.
using System;
using NdefLibrary.Ndef;

namespace Poz1.NFCForms.Abstract
{
    /// <summary>An NFC tag near the phone.</summary>
    public class NfcFormsTag
    {
        public bool IsWriteable { get; set; }
        public bool IsNdefSupported { get; set; }
        public NdefMessage NdefMessage { get; set; }
    }

    /// <summary>The NFC reader, got through DependencyService.</summary>
    public interface INfcForms
    {
        event EventHandler<NfcFormsTag> TagConnected;
        event EventHandler<NfcFormsTag> TagDisconnected;

        void WriteTag(NdefMessage message);
    }
}
