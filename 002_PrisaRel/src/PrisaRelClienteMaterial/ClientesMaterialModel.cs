/*
 * Maps JSON arrays of client–material records to objects and back through Json.NET.
 * ClientesMaterial.FromJson reads an array and the Serialize.ToJson extension writes one. Both
 * pass Converter.Settings, so dates and nulls are handled the same way in each direction.
 */
namespace PrisaRelClienteMaterial
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class ClientesMaterialModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("IdMaterial")]
        public int IdMaterial { get; set; }

        /// <summary>
        /// Nullable, so a missing or null date stays null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty("FechaEntrega")]
        public DateTime? FechaEntrega { get; set; }

        [JsonProperty("FechaRetiro")]
        public DateTime? FechaRetiro { get; set; }

        [JsonProperty("IdEmpleadoEntrega")]
        public int IdEmpleadoEntrega { get; set; }

        [JsonProperty("IdEmpleadoRetira")]
        public int? IdEmpleadoRetira { get; set; }

        [JsonProperty("ContratoDeposito")]
        public bool ContratoDeposito { get; set; }
    }

    public class ClientesMaterial : ClientesMaterialModel
    {
        public static ClientesMaterial[] FromJson(string json) => JsonConvert.DeserializeObject<ClientesMaterial[]>(json, PrisaRelClienteMaterial.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this ClientesMaterial[] self) => JsonConvert.SerializeObject(self, PrisaRelClienteMaterial.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// The reader's own date parsing is off, so date strings reach DateTime properties only
        /// through the ISO converter. Nulls are skipped both ways, so a JSON null on a non-nullable
        /// int leaves 0 instead of throwing.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
