/*
 * Converts a JSON array of four-field records into WAPPUsuarioPermisoModel objects and back.
 * FromJson and the ToJson extension both hand Json.NET the same Converter.Settings, so reading and
 * writing follow one set of rules for nulls and dates.
 */
namespace PrisaRelWAPPUsuarioPermiso {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;

    public partial class WAPPUsuarioPermisoModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdPermiso")]
        public int IdPermiso { get; set; }

        /// <summary>
        /// A missing or null Activo key leaves false here, because the settings skip JSON nulls
        /// instead of raising an error.
        /// </summary>
        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }
    }

    public partial class WAPPUsuarioPermisoModel
    {
        public static WAPPUsuarioPermisoModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPUsuarioPermisoModel[]>(json, PrisaRelWAPPUsuarioPermiso.Converter.Settings);
    }

    public static partial class Serialize
    {
        public static string ToJson(this WAPPUsuarioPermisoModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPUsuarioPermiso.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// With MetadataPropertyHandling.Ignore, keys such as $type or $id are read as ordinary
        /// properties, and since this model declares none of them they are dropped.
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
