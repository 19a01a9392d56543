/*
 * Pairs an order header with its list of breakdown lines. FromJson parses an array of such pairs,
 * while the static ToJson writes one pair; both use the local Converter settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Acr.UserDialogs;
using PrisaRelWAPPClientePedido;
using PrisaRelWAPPClientePedidoDesglose;
using PrisaRelWAPPMateriales;
using PrisaRelWAPPProveedores;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelPedidoClienteConsultaDatosModel
{
    public class PedidoClienteConsultaDatosModel
    {
        [JsonProperty("pedido")]
        public WAPPClientePedidoModel pedido { get; set; }

        /// <summary>
        /// Each element is parsed as a WAPPClientePedidoDesgloseModel with these same settings; a
        /// null list stays null.
        /// </summary>
        [JsonProperty("pedidoDesglose")]
        public List<WAPPClientePedidoDesgloseModel> pedidoDesglose { get; set; }

        public static PedidoClienteConsultaDatosModel[] FromJson(string json) => JsonConvert.DeserializeObject<PedidoClienteConsultaDatosModel[]>(json, Converter.Settings);

        public static string ToJson(PedidoClienteConsultaDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Serialization omits a null header or null line list, but non-nullable numbers are still
        /// written even when zero.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter
                {
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }
}
