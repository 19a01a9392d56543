/*
 * Reads and writes JSON arrays of WAPPAlmacenModel records, each carrying an id, a Nombre, a type
 * id with its Tipo text, an IdTrabajador and two active flags. FromJson returns the whole array at
 * once and ToJson extends the array type, so a single object passes through neither.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPAlmacen
{
    public partial class WAPPAlmacenModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        /// <summary>
        /// The key is IdTipoAmacen exactly as written in the attribute; JSON that spells it any
        /// other way leaves this member at 0.
        /// </summary>
        [JsonProperty("IdTipoAmacen")]
        public int IdTipoAmacen { get; set; }

        [JsonProperty("Tipo")]
        public string Tipo { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }

        [JsonProperty("ActivoEmpleado")]
        public bool ActivoEmpleado { get; set; }
    }

    public partial class WAPPAlmacenModel
    {
        /// <summary>
        /// Uses the settings declared in the PrisaRelAccionesTrabajador namespace, not this
        /// file's Converter. Changing those settings changes how stores are read and written.
        /// </summary>
        public static WAPPAlmacenModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPAlmacenModel[]>(json, PrisaRelAccionesTrabajador.Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Int and bool members can't be null, so they are always written; only a null Nombre or
        /// Tipo is left out of the output.
        /// </summary>
        public static string ToJson(this WAPPAlmacenModel[] self) => JsonConvert.SerializeObject(self, PrisaRelAccionesTrabajador.Converter.Settings);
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
            }
        };
    }
}
