/*
 * Adds JSON reading and writing for material items through one shared Settings object. FromJson
 * expects an array and FromJson1 a single object. ToJson writes arrays only, so a single item must
 * be wrapped in an array to be written.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPMateriales
{
    public partial class WAPPMaterialesModel
    {
        public static WAPPMaterialesModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPMaterialesModel[]>(json, PrisaRelWAPPMateriales.Converter.Settings);

        /// <summary>
        /// Passing an array here, or an object to FromJson, throws a JsonSerializationException.
        /// </summary>
        public static WAPPMaterialesModel FromJson1(string json) => JsonConvert.DeserializeObject<WAPPMaterialesModel>(json, PrisaRelWAPPMateriales.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPMaterialesModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPMateriales.Converter.Settings);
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
