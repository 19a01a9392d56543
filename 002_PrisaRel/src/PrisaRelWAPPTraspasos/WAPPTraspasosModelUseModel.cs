/*
 * Adds JSON array reading and writing for these rows through this namespace's single Settings
 * object. Fecha text becomes a DateTimeOffset only through the ISO converter, and a value without
 * an offset is taken as UTC.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTraspasos
{
    public partial class WAPPTraspasosModel
    {
        public static WAPPTraspasosModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPTraspasosModel[]>(json, PrisaRelWAPPTraspasos.Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Writes the "almacen" key in lowercase, as its attribute sets it.
        /// </summary>
        public static string ToJson(this WAPPTraspasosModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPTraspasos.Converter.Settings);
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
