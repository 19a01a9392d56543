/*
 * Converts material records to JSON and back through the local Converter settings. FromJson reads
 * a single JSON object, while the Serialize extension writes an array of records.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelMateriales
{
    public class MaterialesModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdTipoMaterial")]
        public int IdTipoMaterial { get; set; }

        [JsonProperty("NSerie")]
        public string NSerie { get; set; }

        /// <summary>
        /// Nullable so an absent or null purchase date stays null instead of becoming
        /// DateTime.MinValue; the UTC assumption applies only when a value is present.
        /// </summary>
        [JsonProperty("FechaCompra")]
        public DateTime? FechaCompra { get; set; }

        /// <summary>
        /// A double, so JSON amounts are held as binary fractions and a price such as 0.1 is stored
        /// only approximately.
        /// </summary>
        [JsonProperty("Precio")]
        public double Precio { get; set; }

        [JsonProperty("IdProveedor")]
        public int? IdProveedor { get; set; }

        [JsonProperty("IdEstadoMaterial")]
        public int IdEstadoMaterial { get; set; }

        [JsonProperty("IdNFC")]
        public string IdNFC { get; set; }

        [JsonProperty("IdClienteActual")]
        public int? IdClienteActual { get; set; }

        [JsonProperty("IdEmpleadoAlta")]
        public int? IdEmpleadoAlta { get; set; }

        [JsonProperty("FechaAlta")]
        public DateTime? FechaAlta { get; set; }

        public static MaterialesModel FromJson(string json) => JsonConvert.DeserializeObject<MaterialesModel>(json, Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this MaterialesModel[] self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// On reading, keys such as $id or $type are not treated as Json.NET metadata, and
        /// DateParseHandling.None keeps date-like strings as strings wherever the target is object
        /// or a JToken. Typed date properties are still parsed, by the ISO converter below.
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
