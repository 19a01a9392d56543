/*
 * Bundles lists of product, traspaso and almacen models into one JSON object and converts it both
 * ways with this namespace's own Converter settings. The three lists are independent, and nothing
 * here links their items.
 */
namespace PrisaRel.TraspasosConsulta
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public partial class TraspasosDatosModel
    {
        [JsonProperty("productos")]
        public List<PrisaRelWAPPProductos.WAPPProductosModel> productos { get; set; }

        [JsonProperty("traspasos")]
        public List<PrisaRelWAPPTraspasos.WAPPTraspasosModel> traspasos { get; set; }

        /// <summary>
        /// A list absent from the JSON stays null rather than empty, and a null list is left out of
        /// the ToJson output, so iterating these lists needs a null check.
        /// </summary>
        [JsonProperty("almacenes")]
        public List<PrisaRelWAPPAlmacen.WAPPAlmacenModel> almacenes { get; set; }
    }

    public partial class TraspasosDatosModel
    {
        public static TraspasosDatosModel FromJson(string json) => JsonConvert.DeserializeObject<TraspasosDatosModel>(json, PrisaRel.TraspasosConsulta.Converter.Settings);

        public static string ToJson(TraspasosDatosModel self) => JsonConvert.SerializeObject(self, PrisaRel.TraspasosConsulta.Converter.Settings);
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
