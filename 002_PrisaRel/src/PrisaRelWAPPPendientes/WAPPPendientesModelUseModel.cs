/*
 * Adds JSON array reading and writing for pending lines through this namespace's shared Settings.
 * Under these settings the ISO converter parses Fecha and the nullable FechaCobro and FechaMovil,
 * taking any text without an offset as UTC.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPPendientes
{
    public partial class WAPPPendientesModel
    {
        public static WAPPPendientesModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPPendientesModel[]>(json, PrisaRelWAPPPendientes.Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// A null array serializes to the text null, and an empty one to [].
        /// </summary>
        public static string ToJson(this WAPPPendientesModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPPendientes.Converter.Settings);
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
