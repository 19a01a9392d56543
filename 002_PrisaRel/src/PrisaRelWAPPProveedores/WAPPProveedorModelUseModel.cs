/*
 * Adds JSON array reading and writing for WAPPProveedorModel entries through one shared Settings
 * object. A null Nombre is dropped on write and ignored on read, and a missing Id reads as 0.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPProveedores
{
    public partial class WAPPProveedorModel
    {
        public static WAPPProveedorModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPProveedorModel[]>(json, PrisaRelWAPPProveedores.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPProveedorModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPProveedores.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Changing this static instance affects every later FromJson and ToJson call in this
        /// namespace.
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
