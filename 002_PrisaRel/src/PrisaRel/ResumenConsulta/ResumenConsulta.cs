/*
 * Maps one per-worker summary row to and from JSON: a date, a worker id and name, and a set of
 * decimal totals. FromJsonList handles a top-level array of such rows. All three helpers share
 * this namespace's static Converter settings, which decide how the date is parsed and how missing
 * or null values are treated.
 */
namespace PrisaRel.ResumenConsulta
{
    using System;

    using Newtonsoft.Json;

    public partial class ResumenConsultaModel
    {
        /// <summary>
        /// With DateParseHandling.None the reader leaves the date as a string, and the
        /// IsoDateTimeConverter then parses it; a value without an offset is taken as UTC. ToJson
        /// writes it back in ISO 8601 form.
        /// </summary>
        [JsonProperty("fecha")]
        public DateTime fecha { get; set; }

        [JsonProperty("idTrabajador")]
        public int idTrabajador { get; set; }

        [JsonProperty("nombre")]
        public string nombre { get; set; }

        /// <summary>
        /// All totals are decimal, so amounts such as 0.10 stay exact instead of becoming binary
        /// floating-point approximations. Because nulls are ignored, a total that is missing or
        /// null in the JSON stays 0 instead of causing an error.
        /// </summary>
        [JsonProperty("totalGastos")]
        public decimal totalGastos { get; set; }

        [JsonProperty("totalCobrados")]
        public decimal totalCobrados { get; set; }

        [JsonProperty("totalPendientes")]
        public decimal totalPendientes { get; set; }

        [JsonProperty("totalVales")]
        public decimal totalVales { get; set; }

        [JsonProperty("totalPendientesCobrados")]
        public decimal totalPendientesCobrados { get; set; }

        [JsonProperty("totalCobradosDevolucion")]
        public decimal totalCobradosDevolucion { get; set; }

        [JsonProperty("totalPendientesDevolucion")]
        public decimal totalPendientesDevolucion { get; set; }

        [JsonProperty("totalValesDevolucion")]
        public decimal totalValesDevolucion { get; set; }

        [JsonProperty("totalPendientesCobradosDevolucion")]
        public decimal totalPendientesCobradosDevolucion { get; set; }

        [JsonProperty("totalVentas")]
        public decimal totalVentas { get; set; }

        [JsonProperty("totalComision")]
        public decimal totalComision { get; set; }

        [JsonProperty("totalFacturasCobradas")]
        public decimal totalFacturasCobradas { get; set; }
    }

    public partial class ResumenConsultaModel
    {
        public static ResumenConsultaModel FromJson(string json) => JsonConvert.DeserializeObject<ResumenConsultaModel>(json, PrisaRel.ResumenConsulta.Converter.Settings);
        public static ResumenConsultaModel[] FromJsonList(string json) => JsonConvert.DeserializeObject<ResumenConsultaModel[]>(json, PrisaRel.ResumenConsulta.Converter.Settings);
        public static string ToJson(ResumenConsultaModel self) => JsonConvert.SerializeObject(self, PrisaRel.ResumenConsulta.Converter.Settings);
    }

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
