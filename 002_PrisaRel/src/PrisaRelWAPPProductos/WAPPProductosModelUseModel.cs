/*
 * Adds JSON array reading and writing for product rows, both using this namespace's single
 * Settings instance. Reading a top-level object instead of an array throws, and unknown keys in
 * the input are skipped.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPProductos
{
    public partial class WAPPProductosModel
    {
        /// <summary>
        /// A null string argument throws rather than returning null, while the JSON text null
        /// returns null.
        /// </summary>
        public static WAPPProductosModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPProductosModel[]>(json, PrisaRelWAPPProductos.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPProductosModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPProductos.Converter.Settings);
    }

    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
