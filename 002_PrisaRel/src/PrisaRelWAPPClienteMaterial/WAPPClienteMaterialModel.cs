/*
 * Reads WAPPClienteMaterialModel records from JSON, either as an array through FromJson or as one
 * object through FromJson1, and writes arrays through the ToJson extension; all three use this
 * namespace's Converter.Settings. Each record links IdCliente to IdMaterial with a FechaEntrega
 * and four optional members.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClienteMaterial
{
    public partial class WAPPClienteMaterialModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdMaterial")]
        public int IdMaterial { get; set; }

        /// <summary>
        /// Because of IsoDateTimeConverter with AssumeUniversal, a FechaEntrega string without an
        /// offset is read with offset zero, while one that carries an offset keeps it.
        /// </summary>
        [JsonProperty("FechaEntrega")]
        public DateTimeOffset FechaEntrega { get; set; }

        /// <summary>
        /// IdEmpleadoEntrega and ContratoDeposito are nullable, so a null or absent value stays
        /// null instead of 0 or false, and writing leaves the key out.
        /// </summary>
        [JsonProperty("IdEmpleadoEntrega", NullValueHandling = NullValueHandling.Ignore)]
        public int? IdEmpleadoEntrega { get; set; }

        [JsonProperty("ContratoDeposito", NullValueHandling = NullValueHandling.Ignore)]
        public bool? ContratoDeposito { get; set; }

        [JsonProperty("NSerie", NullValueHandling = NullValueHandling.Ignore)]
        public string NSerie { get; set; }

        [JsonProperty("Tipo", NullValueHandling = NullValueHandling.Ignore)]
        public string Tipo { get; set; }


    }

    public partial class WAPPClienteMaterialModel
    {
        public static WAPPClienteMaterialModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClienteMaterialModel[]>(json, PrisaRelWAPPClienteMaterial.Converter.Settings);
        /// <summary>
        /// FromJson1 expects a single JSON object at the top level, while FromJson expects an
        /// array; each fails with a serialization exception when given the other shape.
        /// </summary>
        public static WAPPClienteMaterialModel FromJson1(string json) => JsonConvert.DeserializeObject<PrisaRelWAPPClienteMaterial.WAPPClienteMaterialModel>(json, PrisaRelWAPPClienteMaterial.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClienteMaterialModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPClienteMaterial.Converter.Settings);
    }

    internal static class Converter
    {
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
