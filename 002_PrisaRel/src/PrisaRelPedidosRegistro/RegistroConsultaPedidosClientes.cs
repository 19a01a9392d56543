/*
 * Maps a single order-registration record, not an array, between JSON and
 * PedidoClienteRegistroConsultaDatosModel with Json.NET. FromJson and the ToJson extension both
 * use this namespace's Converter.Settings.
 */
namespace PrisaRelPedidosRegistro
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class PedidoClienteRegistroConsultaDatosModel
    {
        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        /// <summary>
        /// Left out of the output when null, because NullValueHandling is Ignore.
        /// </summary>
        [JsonProperty("Ticket")]
        public string Ticket { get; set; }

        /// <summary>
        /// Takes one JSON object. An array throws, and the text null yields null.
        /// </summary>
        public static PedidoClienteRegistroConsultaDatosModel FromJson(string json) => JsonConvert.DeserializeObject<PedidoClienteRegistroConsultaDatosModel>(json, PrisaRelPedidosRegistro.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this PedidoClienteRegistroConsultaDatosModel self) => JsonConvert.SerializeObject(self, PrisaRelPedidosRegistro.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Same null and date rules as the other PrisaRel converters, so records round-trip the
        /// same way here.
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
