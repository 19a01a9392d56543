/*
 * Adds JSON array reading and writing for expense records. FromJson and the ToJson extension share
 * this namespace's Settings, so any converter added there applies in both directions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.Net.Http;

namespace PrisaRelWAPPGastos
{
    public partial class WAPPGastosModel
    {
        /// <summary>
        /// JSON input of null returns null, not an empty array, so callers that loop over the
        /// result must check for it.
        /// </summary>
        public static WAPPGastosModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPGastosModel[]>(json, PrisaRelWAPPGastos.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPGastosModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPGastos.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Metadata keys such as "$id" are treated as ordinary keys, and since no property matches
        /// them they are dropped.
        /// </summary>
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
