/*
 * Adds JSON array reading and writing for WAPPTipoMaterialModel entries through one shared
 * Settings object. Input must be a top-level array, and the JSON literal null gives a null array
 * rather than an empty one.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPTipoMaterial
{
    public partial class WAPPTipoMaterialModel
    {
        public static WAPPTipoMaterialModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPTipoMaterialModel[]>(json, PrisaRelWAPPTipoMaterial.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPTipoMaterialModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPTipoMaterial.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Null Nombre values are left out on write, so an entry with Id 4 and no name serializes
        /// as {"Id":4}.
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
