/*
 * Reads WAPPProductoPredefinidosCantidadesGruposModel items from JSON in two shapes. ListFromJson
 * takes a bare array, and FromJson takes an object that wraps the array under "predefinidos".
 * ToJson writes only the wrapped shape.
 */
namespace PrisaRel.PredefinidosCantidadesConsulta
{
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public partial class PredefinidosCantidadesModel
    {
        [JsonProperty("predefinidos")]
        public List<WAPPProductoPredefinidosCantidadesGrupos.WAPPProductoPredefinidosCantidadesGruposModel> predefinidos { get; set; }
    }

    public partial class PredefinidosCantidadesModel
    {
        /// <summary>
        /// Returns the list itself rather than a PredefinidosCantidadesModel, so it suits a
        /// response that is a top-level array. Passing the wrapped object form here throws.
        /// </summary>
        public static List<WAPPProductoPredefinidosCantidadesGrupos.WAPPProductoPredefinidosCantidadesGruposModel> ListFromJson(string json) => JsonConvert.DeserializeObject<List<WAPPProductoPredefinidosCantidadesGrupos.WAPPProductoPredefinidosCantidadesGruposModel>>(json, PrisaRel.PredefinidosCantidadesConsulta.Converter.Settings);
        public static PredefinidosCantidadesModel FromJson(string json) => JsonConvert.DeserializeObject<PredefinidosCantidadesModel>(json, PrisaRel.PredefinidosCantidadesConsulta.Converter.Settings);
        public static string ToJson(PredefinidosCantidadesModel self) => JsonConvert.SerializeObject(self, PrisaRel.PredefinidosCantidadesConsulta.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// NullValueHandling.Ignore drops a null predefinidos from the ToJson output, which gives
        /// {} instead of {"predefinidos":null}.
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
