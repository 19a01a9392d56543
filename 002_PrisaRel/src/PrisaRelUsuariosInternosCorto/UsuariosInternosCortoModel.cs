/*
 * Converts a JSON array of short records, each holding two ids and the Nombre and Apellidos
 * strings, into UsuariosInternosCortoModel objects and back, through FromJson and the ToJson
 * extension, which both use this namespace's Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelUsuariosInternosCorto
{
    public partial class UsuariosInternosCortoModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Apellidos")]
        public string Apellidos { get; set; }
    }

    public partial class UsuariosInternosCortoModel
    {
        public static UsuariosInternosCortoModel[] FromJson(string json) => JsonConvert.DeserializeObject<UsuariosInternosCortoModel[]>(json, PrisaRelUsuariosInternosCorto.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this UsuariosInternosCortoModel[] self) => JsonConvert.SerializeObject(self, PrisaRelUsuariosInternosCorto.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// With NullValueHandling.Ignore, a record lacking Nombre or holding null there keeps
        /// Nombre null when read, and writing drops the Nombre key instead of emitting null; a
        /// missing Id or IdTrabajador reads as 0.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
