/*
 * Adds JSON array reading and writing for these entries, both through the one static Settings
 * object of this namespace. Writing drops null strings, so an entry without Nombre has no Nombre
 * key, and reading that back leaves Nombre null.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WAPPClientesProductosPredefinidos
{
    public partial class WAPPClientesProductosPredefinidosModel
    {
        public static WAPPClientesProductosPredefinidosModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClientesProductosPredefinidosModel[]>(json, WAPPClientesProductosPredefinidos.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClientesProductosPredefinidosModel[] self) => JsonConvert.SerializeObject(self, WAPPClientesProductosPredefinidos.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// The reader does not parse dates, so a date-like string reaches the converters as text,
        /// and with no date fields here it simply stays a string.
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
