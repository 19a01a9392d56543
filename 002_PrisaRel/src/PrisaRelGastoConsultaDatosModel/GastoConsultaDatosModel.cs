/*
 * Models a JSON payload of expense records and expense types, read and written by static helpers
 * that use the Converter settings of this namespace.
 */
namespace PrisaRelGastoConsultaDatosModel
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class GastoConsultaDatosModel
    {
        [JsonProperty("gastos")]
        public List<PrisaRelWAPPGastos.WAPPGastosModel> gastos { get; set; }

        [JsonProperty("tipos")]
        public List<PrisaRelWAPPTipoGasto.WAPPTipoGastoModel> tipos { get; set; }

        /// <summary>
        /// Parsing goes through the Converter below, so editing its settings changes how both lists
        /// are read; a JSON null payload yields null.
        /// </summary>
        public static GastoConsultaDatosModel FromJson(string json) => JsonConvert.DeserializeObject<GastoConsultaDatosModel>(json, Converter.Settings);

        public static string ToJson(GastoConsultaDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    /// <summary>
    /// This is a separate copy from the one in PrisaRelGastos. Keep the two in step when
    /// changing settings.
    /// </summary>
    internal static class Converter
    {
        /// <summary>
        /// Because of NullValueHandling.Ignore, ToJson omits a null list, and an explicit null in
        /// the input leaves the property unset.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
,
            },
        };
    }
}
