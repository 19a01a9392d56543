// Stand-in for the Plugin.NFC package (not served here): the phone's NFC reader.
using System;
using System.Collections.Generic;
using System.Text;

namespace Plugin.NFC
{
    /// <summary>
    /// The phone's NFC reader. The phone touches a tag with Touch(text): a tag is known by its
    /// text (its Identifier is the UTF-8 bytes of the text) and keeps in memory the records last
    /// written to it; a tag never written holds one text record with the text itself, or nothing
    /// when the text is empty (a blank tag).
    /// </summary>
    public class NFCImplementation : INFC
    {
        private readonly Dictionary<string, NFCNdefRecord[]> tags = new Dictionary<string, NFCNdefRecord[]>();
        private readonly HashSet<string> readOnlyTags = new HashSet<string>();
        private bool enabled = true;
        private bool listening;
        private bool publishing;
        private bool formatting;

        /// <summary>The reader can be used (the phone sets it).</summary>
        public bool IsAvailable { get; set; } = true;

        /// <summary>The reader can write tags (the phone sets it).</summary>
        public bool IsWritingTagSupported { get; set; } = true;

        /// <summary>NFC switched on in the phone's settings; changing it raises OnNfcStatusChanged.</summary>
        public bool IsEnabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                OnNfcStatusChanged?.Invoke(value);
            }
        }

        public event NdefMessageReceivedEventHandler OnMessageReceived;
        public event NdefMessagePublishedEventHandler OnMessagePublished;
        public event TagDiscoveredEventHandler OnTagDiscovered;
        public event NfcStatusChangedEventHandler OnNfcStatusChanged;
        public event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;

        /// <summary>
        /// The phone touches the tag that holds this text. While publishing the app gets
        /// OnTagDiscovered to write it; otherwise, while listening, OnMessageReceived with what it
        /// holds. Nothing happens when the phone has no usable reader, NFC is off or the app neither
        /// listens nor publishes.
        /// </summary>
        public void Touch(string tagText)
        {
            if (tagText == null)
                throw new ArgumentNullException(nameof(tagText));
            if (!enabled || !IsAvailable || !CrossNFC.IsSupported)
                return;
            if (!tags.TryGetValue(tagText, out var records))
            {
                records = tagText.Length == 0 ? new NFCNdefRecord[0] : new[] { TextRecord(tagText) };
                tags[tagText] = records;
            }
            var tag = new TagInfo(Encoding.UTF8.GetBytes(tagText), (NFCNdefRecord[])records.Clone());
            if (publishing)
                OnTagDiscovered?.Invoke(tag, formatting);
            else if (listening)
                OnMessageReceived?.Invoke(tag);
        }

        public void StartListening()
        {
            SetListening(true);
        }

        public void StopListening()
        {
            SetListening(false);
        }

        public void StartPublishing(bool clearMessage = false)
        {
            publishing = true;
            formatting = clearMessage;
        }

        public void StopPublishing()
        {
            publishing = false;
            formatting = false;
        }

        /// <summary>Writes the tag's Records to the tag, then raises OnMessagePublished.</summary>
        public void PublishMessage(ITagInfo tagInfo, bool makeReadOnly = false)
        {
            Write(tagInfo, tagInfo?.Records ?? new NFCNdefRecord[0]);
            if (makeReadOnly)
                readOnlyTags.Add(KeyOf(tagInfo));
            OnMessagePublished?.Invoke(tagInfo);
        }

        /// <summary>Empties the tag, then raises OnMessagePublished (the tag is now empty).</summary>
        public void ClearMessage(ITagInfo tagInfo)
        {
            Write(tagInfo, new NFCNdefRecord[0]);
            tagInfo.Records = new NFCNdefRecord[0];
            OnMessagePublished?.Invoke(tagInfo);
        }

        private void Write(ITagInfo tagInfo, NFCNdefRecord[] records)
        {
            if (tagInfo == null)
                throw new ArgumentNullException(nameof(tagInfo));
            if (!publishing)
                throw new InvalidOperationException("Publishing is not started");
            var key = KeyOf(tagInfo);
            if (readOnlyTags.Contains(key))
                throw new InvalidOperationException("Tag de solo lectura");
            tags[key] = (NFCNdefRecord[])records.Clone();
        }

        private void SetListening(bool value)
        {
            if (listening == value)
                return;
            listening = value;
            OnTagListeningStatusChanged?.Invoke(value);
        }

        private static string KeyOf(ITagInfo tagInfo)
        {
            return Encoding.UTF8.GetString(tagInfo.Identifier);
        }

        private static NFCNdefRecord TextRecord(string text)
        {
            return new NFCNdefRecord
            {
                TypeFormat = NFCNdefTypeFormat.WellKnown,
                Payload = Encoding.UTF8.GetBytes(text),
                LanguageCode = "es"
            };
        }
    }
}
