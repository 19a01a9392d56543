/*
 * Reads WAPPClientesProductosPredefinidosModel items from JSON, either as a bare array via
 * ListFromJson or wrapped in an object via FromJson. ToJson writes the wrapped form back, and all
 * three use this namespace's Converter settings.
 */
namespace PrisaRel.PredefinidosClientesConsulta
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public partial class PredefinidosClientesModel
    {
        /// <summary>
        /// The C# name and the JSON key differ: the key is "predefinidosClientes", so an input
        /// object that uses "predefinidos" leaves this property null.
        /// </summary>
        [JsonProperty("predefinidosClientes")]
        public List<WAPPClientesProductosPredefinidos.WAPPClientesProductosPredefinidosModel> predefinidos { get; set; }
    }

    public partial class PredefinidosClientesModel
    {
        /// <summary>
        /// Bypasses the wrapper type and expects a top-level JSON array.
        /// </summary>
        public static List<WAPPClientesProductosPredefinidos.WAPPClientesProductosPredefinidosModel> ListFromJson(string json) => JsonConvert.DeserializeObject<List<WAPPClientesProductosPredefinidos.WAPPClientesProductosPredefinidosModel>>(json, PrisaRel.PredefinidosClientesConsulta.Converter.Settings);
        public static PredefinidosClientesModel FromJson(string json) => JsonConvert.DeserializeObject<PredefinidosClientesModel>(json, PrisaRel.PredefinidosClientesConsulta.Converter.Settings);

        public static string ToJson(PredefinidosClientesModel self) => JsonConvert.SerializeObject(self, PrisaRel.PredefinidosClientesConsulta.Converter.Settings);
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
