/*
 * Bundles a Cliente object with lists of customer-product and user models into one JSON document,
 * and converts that bundle both ways using this namespace's own Converter settings.
 */
namespace PrisaRel.ClientePedidoConsulta
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public partial class ClientePedidoDatosModel
    {
        [JsonProperty("Cliente")]
        public PrisaRelClientes.ClientesModel Cliente { get; set; }

        /// <summary>
        /// ToJson writes the keys exactly as given, so the output mixes "Cliente" with lowercase
        /// "clientesProductos" and "empleados". Reading also accepts other casing, because
        /// Newtonsoft falls back to case-insensitive name matching.
        /// </summary>
        [JsonProperty("clientesProductos")]
        public List<PrisaRelWAPPClienteProducto.WAPPClienteProductoModel> clientesProductos { get; set; }

        [JsonProperty("empleados")]
        public List<PrisaRelUsuario.UsuarioModel> empleados { get; set; }
    }

    public partial class ClientePedidoDatosModel
    {
        public static ClientePedidoDatosModel FromJson(string json) => JsonConvert.DeserializeObject<ClientePedidoDatosModel>(json, PrisaRel.ClientePedidoConsulta.Converter.Settings);

        public static string ToJson(ClientePedidoDatosModel self) => JsonConvert.SerializeObject(self, PrisaRel.ClientePedidoConsulta.Converter.Settings);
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
