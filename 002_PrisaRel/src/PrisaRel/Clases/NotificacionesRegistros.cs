/*
 * Models a notification registration record (user id, device id, Android token, list of tags) and
 * converts it to and from JSON. The static helpers in the second partial part all pass the shared
 * Converter.Settings, so reading and writing follow the same rules.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace PrisaRel.Clases
{
    public partial class AppRegistroNotificaciones
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdUsuario")]
        public int IdUsuario { get; set; }

        [JsonProperty("IdDispositivo")]
        public string IdDispositivo { get; set; }

        [JsonProperty("TokenAndroid")]
        public string TokenAndroid { get; set; }

        /// <summary>
        /// With NullValueHandling.Ignore, a null Etiquetas is left out of the ToJson output, and a
        /// JSON null for it leaves the property null rather than an empty list.
        /// </summary>
        [JsonProperty("Etiquetas")]
        public List<string> Etiquetas { get; set; }
    }

    public partial class AppRegistroNotificaciones
    {
        public static AppRegistroNotificaciones FromJson(string json) => JsonConvert.DeserializeObject<AppRegistroNotificaciones>(json, Converter.Settings);

        /// <summary>
        /// Expects a top-level JSON array; a single JSON object here makes Newtonsoft throw instead
        /// of returning a one-item list.
        /// </summary>
        public static List<AppRegistroNotificaciones> ListFromJson(string json) => JsonConvert.DeserializeObject<List<AppRegistroNotificaciones>>(json, Converter.Settings);

        public static string ToJson(AppRegistroNotificaciones self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    /// <summary>
    /// This Converter belongs to PrisaRel.Clases and is the one the unqualified
    /// Converter.Settings calls above resolve to.
    /// </summary>
    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = {
                new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
