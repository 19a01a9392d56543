/*
 * Models a simplified invoice as a header plus line and tax breakdown lists, and defines the
 * Json.NET settings shared by its static FromJson and ToJson helpers.
 */
namespace PrisaRelFacturaSimplificada
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class FacturaSimplificadaModel
    {
        [JsonProperty("factura")]
        public PrisaRelWFacturasVF.PrisaRelWFacturasVF.WFacturasVFModel factura { get; set; }

        [JsonProperty("facturaDesglose")]
        public List<PrisaRelWDesgloseModel.WDesgloseFacturaModel> facturaDesglose { get; set; }

        [JsonProperty("facturaDesgloseIva")]
        public List<PrisaRelWFacturaDesgloseIvaModel.WDesgloseFacturaIvaModel> facturaDesgloseIva { get; set; }

        public static FacturaSimplificadaModel FromJson(string json) => JsonConvert.DeserializeObject<FacturaSimplificadaModel>(json, Converter.Settings);

        public static string ToJson(FacturaSimplificadaModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Built once and shared by both helpers; keys such as $id or $type get no special metadata
        /// handling, and null properties are left out when writing.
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
