/*
 * Adds JSON array reading and writing for pending invoices, both routed through this namespace's
 * shared Settings. Because nulls are skipped, writing an invoice whose IdEmpleadoAsignadoCobro is
 * null emits no such key, and reading that output gives null again.
 */
using System;
using System.Globalization;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPFacturasPendientes
{
    public partial class WAPPFacturasPendientes
    {
        public static WAPPFacturasPendientes[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPFacturasPendientes[]>(json, PrisaRelWAPPFacturasPendientes.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPFacturasPendientes[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPFacturasPendientes.Converter.Settings);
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
