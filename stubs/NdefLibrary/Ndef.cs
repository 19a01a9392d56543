// Stand-in for the NdefLibrary package (not served here): only the members this app calls.
// A record keeps its text or URI in Payload as UTF-8 and names its kind in TypeName
// ("T" text, "U" URI, "Sp" smart poster).
using System;
using System.Collections.Generic;
using System.Text;

namespace NdefLibrary.Ndef
{
    public class NdefRecord
    {
        public NdefRecord()
        {
        }

        public NdefRecord(NdefRecord other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));
            TypeName = other.TypeName;
            Payload = other.Payload;
        }

        public string TypeName { get; set; }
        public byte[] Payload { get; set; }

        /// <summary>The class of the record this one holds, going by its TypeName.</summary>
        public Type CheckSpecializedType(bool checkForSubtypes)
        {
            switch (TypeName)
            {
                case NdefTextRecord.Name: return typeof(NdefTextRecord);
                case NdefUriRecord.Name: return typeof(NdefUriRecord);
                case NdefSpRecord.Name: return typeof(NdefSpRecord);
                default: return typeof(NdefRecord);
            }
        }

        /// <summary>
        /// Text and URI strings are stored whole as UTF-8 in Payload here. In the NFC Forum
        /// formats, a text payload starts with a status byte and a language code, and a URI payload
        /// starts with a prefix code.
        /// </summary>
        protected string PayloadText
        {
            get { return Payload == null ? null : Encoding.UTF8.GetString(Payload); }
            set { Payload = value == null ? null : Encoding.UTF8.GetBytes(value); }
        }
    }

    public class NdefMessage : List<NdefRecord>
    {
    }

    public class NdefTextRecord : NdefRecord
    {
        internal const string Name = "T";

        public enum TextEncodingType
        {
            Utf8,
            Utf16
        }

        public NdefTextRecord()
        {
            TypeName = Name;
        }

        public NdefTextRecord(NdefRecord other) : base(other)
        {
            TypeName = Name;
            if (other is NdefTextRecord text)
            {
                LanguageCode = text.LanguageCode;
                TextEncoding = text.TextEncoding;
            }
        }

        public string Text
        {
            get { return PayloadText; }
            set { PayloadText = value; }
        }

        public string LanguageCode { get; set; }
        public TextEncodingType TextEncoding { get; set; }
    }

    public class NdefUriRecord : NdefRecord
    {
        internal const string Name = "U";

        public NdefUriRecord()
        {
            TypeName = Name;
        }

        public NdefUriRecord(NdefRecord other) : base(other)
        {
            TypeName = Name;
        }

        public string Uri
        {
            get { return PayloadText; }
            set { PayloadText = value; }
        }
    }

    public static class NdefSpActRecord
    {
        public enum NfcActionType
        {
            DoAction,
            SaveForLater,
            OpenForEditing
        }
    }

    /// <summary>A smart poster: a URI with titles and an action.</summary>
    public class NdefSpRecord : NdefRecord
    {
        internal const string Name = "Sp";

        public NdefSpRecord()
        {
            TypeName = Name;
        }

        public NdefSpRecord(NdefRecord other) : base(other)
        {
            TypeName = Name;
            if (other is NdefSpRecord poster)
            {
                Titles.AddRange(poster.Titles);
                NfcAction = poster.NfcAction;
            }
        }

        public string Uri
        {
            get { return PayloadText; }
            set { PayloadText = value; }
        }

        /// <summary>
        /// Titles and the action are kept only in these properties, not in Payload. A real smart
        /// poster's payload is a nested NDEF message that holds them.
        /// </summary>
        public List<NdefTextRecord> Titles { get; } = new List<NdefTextRecord>();
        public NdefSpActRecord.NfcActionType NfcAction { get; set; }

        public int TitleCount()
        {
            return Titles.Count;
        }

        public NdefSpActRecord.NfcActionType ActionInUse()
        {
            return NfcAction;
        }
    }
}
