/*
 * Maps a JSON array of flat records, each holding several ids, a Descripcion, two active flags and
 * two display strings, onto AccionesTrabajadorModel objects and back. FromJson reads the whole
 * array and the ToJson extension writes it, and both pass Converter.Settings. WAPPAlmacenModel
 * also reads and writes with these same settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelAccionesTrabajador
{
    public partial class AccionesTrabajadorModel
    {
        [JsonProperty("IdFlujo")]
        public int IdFlujo { get; set; }

        [JsonProperty("Descripcion")]
        public string Descripcion { get; set; }

        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("IdTipoOperacionSalida")]
        public int IdTipoOperacionSalida { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }


        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        [JsonProperty("ActivoAccionTrabajador")]
        public bool ActivoAccionTrabajador { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdTipoOperacionTraspaso")]
        public int IdTipoOperacionTraspaso { get; set; }

        [JsonProperty("IdFlujoAlmacen")]
        public int IdFlujoAlmacen { get; set; }

        /// <summary>
        /// Matching goes by the attribute string, so the property can be renamed, but the key must
        /// keep the spelling the incoming JSON uses.
        /// </summary>
        [JsonProperty("TipoOpercionTraspaso")]
        public string TipoOpercionTraspaso { get; set; }

        [JsonProperty("FlujoAlmacen")]
        public string FlujoAlmacen { get; set; }
    }

    public partial class AccionesTrabajadorModel
    {
        public static AccionesTrabajadorModel[] FromJson(string json) => JsonConvert.DeserializeObject<AccionesTrabajadorModel[]>(json, PrisaRelAccionesTrabajador.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this AccionesTrabajadorModel[] self) => JsonConvert.SerializeObject(self, PrisaRelAccionesTrabajador.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// A null JSON value or an absent key leaves a member at its default (0, false or null),
        /// and writing omits null strings; ISO date strings without an offset would be read as UTC,
        /// though this type has no date members.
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
