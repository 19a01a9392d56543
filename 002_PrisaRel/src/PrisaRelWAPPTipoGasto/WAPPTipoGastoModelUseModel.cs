/*
 * Adds JSON array reading and writing for WAPPTipoGastoModel entries through this namespace's
 * Settings. The date options have no effect here because the type has no date fields, but they
 * would apply if one were added.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTipoGasto
{
    public partial class WAPPTipoGastoModel
    {
        public static WAPPTipoGastoModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPTipoGastoModel[]>(json, PrisaRelWAPPTipoGasto.Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Precio is a double and is written in round-trip form, so 12.5 comes back as 12.5.
        /// </summary>
        public static string ToJson(this WAPPTipoGastoModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPTipoGasto.Converter.Settings);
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
