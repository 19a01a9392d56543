/*
 * Bundles a ticket string, a cliente, an accion and lists of customer-product and sales-ticket
 * models into one JSON document. It converts that document both ways with the namespace-local
 * Converter, whose settings object is a single static readonly instance shared by both helpers.
 */
namespace PrisaRel.ClienteVentaConsulta
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public partial class ClienteVentaConsultaModel
    {
        /// <summary>
        /// Ticket is plain text, and a null value is dropped from the output.
        /// </summary>
        [JsonProperty("Ticket")]
        public string Ticket { get; set; }

        [JsonProperty("cliente")]
        public PrisaRelClientes.ClientesModel cliente { get; set; }

        [JsonProperty("accion")]
        public PrisaRelAccionesTrabajador.AccionesTrabajadorModel accion { get; set; }

        [JsonProperty("clientesProductos")]
        public List<PrisaRelWAPPClienteProducto.WAPPClienteProductoModel> clientesProductos { get; set; }

        [JsonProperty("clientesVentas")]
        public List<PrisaRelWAPPVentasTicket.WAPPVentasTicketModel> clientesVentas { get; set; }
    }

    public partial class ClienteVentaConsultaModel
    {
        public static ClienteVentaConsultaModel FromJson(string json) => JsonConvert.DeserializeObject<ClienteVentaConsultaModel>(json, PrisaRel.ClienteVentaConsulta.Converter.Settings);
        public static string ToJson(ClienteVentaConsultaModel self) => JsonConvert.SerializeObject(self, PrisaRel.ClienteVentaConsulta.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// DateParseHandling.None keeps date-looking strings as text while the JSON is read, so
        /// only properties typed as DateTime go through the IsoDateTimeConverter, which treats a
        /// date with no offset as UTC.
        /// </summary>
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
