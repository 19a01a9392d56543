/*
 * Maps JSON arrays of client order rows to PedidoClienteConsultaDatosModel and back with Json.NET.
 * FromJson and the ToJson extension share this namespace's Converter.Settings.
 */
namespace PrisaRelPedidos
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class PedidoClienteConsultaDatosModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("Pedido")]
        public string Pedido { get; set; }

        [JsonProperty("IdEmpleadoPedido")]
        public int IdEmpleadoPedido { get; set; }

        /// <summary>
        /// Not nullable: a missing date, or a null one skipped by the settings, leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("FechaPedido")]
        public DateTime FechaPedido { get; set; }

        [JsonProperty("Servido")]
        public bool Servido { get; set; }

        /// <summary>
        /// Nullable, so an absent date stays null and is left out when the object is written back.
        /// </summary>
        [JsonProperty("FechaServido")]
        public DateTime? FechaServido { get; set; }

        [JsonProperty("IdEmpleadoServido")]
        public int? IdEmpleadoServido { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        /// <summary>
        /// A TimeSpan, so the ISO date converter does not apply to it; that converter only handles
        /// DateTime and DateTimeOffset.
        /// </summary>
        [JsonProperty("HoraPedido")]
        public TimeSpan HoraPedido { get; set; }

        [JsonProperty("IdPrioridad")]
        public int IdPrioridad { get; set; }

        /// <summary>
        /// Like FechaPedido, this falls back to DateTime.MinValue when the key is absent or null.
        /// </summary>
        [JsonProperty("FechaRegistroPedido")]
        public DateTime FechaRegistroPedido { get; set; }

        /// <summary>
        /// Needs a JSON array at the top level; a lone object there throws a
        /// JsonSerializationException.
        /// </summary>
        public static PedidoClienteConsultaDatosModel[] FromJson(string json) => JsonConvert.DeserializeObject<PedidoClienteConsultaDatosModel[]>(json, PrisaRelPedidos.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this PedidoClienteConsultaDatosModel[] self) => JsonConvert.SerializeObject(self, PrisaRelPedidos.Converter.Settings);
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
            },
        };
    }
}
