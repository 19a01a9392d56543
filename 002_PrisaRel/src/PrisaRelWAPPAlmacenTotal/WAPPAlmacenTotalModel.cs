/*
 * Reads and writes JSON arrays of WAPPAlmacenTotalModel rows, each an id, a Nombre, an int
 * StockActual and an active flag, through FromJson and the ToJson extension using this namespace's
 * Converter.Settings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPAlmacenTotal
{
    public partial class WAPPAlmacenTotalModel
    {
        [JsonProperty("Activo")]
        public bool Activo { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("StockActual")]
        public int StockActual { get; set; }
    }

    public partial class WAPPAlmacenTotalModel
    {
        public static WAPPAlmacenTotalModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPAlmacenTotalModel[]>(json, PrisaRelWAPPAlmacenTotal.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPAlmacenTotalModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPAlmacenTotal.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Input such as [{"Id":3,"StockActual":null}] yields one item with Id 3, StockActual 0,
        /// Activo false and Nombre null, since null and absent values are both skipped.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }
}
