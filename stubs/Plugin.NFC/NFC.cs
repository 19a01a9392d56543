// Stand-in for the Plugin.NFC package (not served here): only the members this app calls.
using System;
using System.Linq;
using System.Text;

namespace Plugin.NFC
{
    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);
    public delegate void NdefMessagePublishedEventHandler(ITagInfo tagInfo);
    public delegate void TagDiscoveredEventHandler(ITagInfo tagInfo, bool format);
    public delegate void NfcStatusChangedEventHandler(bool isEnabled);
    public delegate void TagListeningStatusChangedEventHandler(bool isListening);

    public enum NFCNdefTypeFormat
    {
        Empty,
        WellKnown,
        Mime,
        Uri,
        External,
        Unknown
    }

    public class NFCNdefRecord
    {
        public NFCNdefTypeFormat TypeFormat { get; set; }
        public string MimeType { get; set; }
        public byte[] Payload { get; set; }
        public string LanguageCode { get; set; }
    }

    public interface ITagInfo
    {
        byte[] Identifier { get; }
        bool IsSupported { get; }
        bool IsEmpty { get; }
        NFCNdefRecord[] Records { get; set; }
    }

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }
        bool IsWritingTagSupported { get; }

        event NdefMessageReceivedEventHandler OnMessageReceived;
        event NdefMessagePublishedEventHandler OnMessagePublished;
        event TagDiscoveredEventHandler OnTagDiscovered;
        event NfcStatusChangedEventHandler OnNfcStatusChanged;
        event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;

        void StartListening();
        void StopListening();
        void StartPublishing(bool clearMessage = false);
        void StopPublishing();
        void PublishMessage(ITagInfo tagInfo, bool makeReadOnly = false);
        void ClearMessage(ITagInfo tagInfo);
    }

    public static class CrossNFC
    {
        /// <summary>The phone has an NFC reader at all (the phone sets it).</summary>
        public static bool IsSupported { get; set; } = true;

        /// <summary>The phone's reader; the phone puts a fresh one in at each start of the app.</summary>
        public static INFC Current { get; set; } = new NFCImplementation();
    }

    public static class NFCUtils
    {
        /// <summary>Bytes as upper-case hex pairs joined by the separator, e.g. "0A:FF".</summary>
        public static string ByteArrayToHexString(byte[] bytes, string separator = null)
        {
            if (bytes == null)
                return string.Empty;
            return string.Join(separator ?? string.Empty, bytes.Select(b => b.ToString("X2")));
        }

        public static byte[] EncodeToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }

    /// <summary>A tag as the app sees it during one touch.</summary>
    public class TagInfo : ITagInfo
    {
        public TagInfo(byte[] identifier, NFCNdefRecord[] records)
        {
            Identifier = identifier;
            Records = records;
        }

        public byte[] Identifier { get; }
        public bool IsSupported => true;
        public bool IsEmpty => Records == null || Records.Length == 0 || Records[0] == null || Records[0].TypeFormat == NFCNdefTypeFormat.Empty;
        public NFCNdefRecord[] Records { get; set; }
    }
}
