/*
 * Parses and writes arrays of route records with the local Converter settings. Each record holds a
 * name, employee name and surnames, an active flag and two ids.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace PrisaRelRutas
{
    public class RutasModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("NombreEmpleado")]
        public string NombreEmpleado { get; set; }

        /// <summary>
        /// A missing or null Activo reads as false, because nulls are skipped and the bool keeps
        /// its default.
        /// </summary>
        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("Apellidos")]
        public string Apellidos { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }

        [JsonProperty("IdUsuarioInterno")]
        public int IdUsuarioInterno { get; set; }

        /// <summary>
        /// An empty JSON array gives an empty array, and a JSON null gives null rather than an
        /// empty array.
        /// </summary>
        public static RutasModel[] FromJson(string json) => JsonConvert.DeserializeObject<RutasModel[]>(json, Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this RutasModel[] self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
                new IsoDateTimeConverter
                {
                    // This is the only date handling configured here, and RutasModel itself has no
                    // date properties to apply it to.
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }

}
