/*
 * Adds JSON array reading and writing for visit records. FromJson and ToJson both pass the one
 * Settings object of this namespace's Converter, so options set there hold in both directions.
 * Reading needs a top-level array: a single object throws, and the literal null gives a null
 * array.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClientesVisitas
{
    public partial class WAPPClientesVisitasModel
    {
        public static WAPPClientesVisitasModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClientesVisitasModel[]>(json, PrisaRelWAPPClientesVisitas.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClientesVisitasModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPClientesVisitas.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// One instance is shared by every call. Because the reader leaves dates as strings, only
        /// the ISO converter turns them into DateTime values, and it reads text without an offset
        /// as UTC.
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
