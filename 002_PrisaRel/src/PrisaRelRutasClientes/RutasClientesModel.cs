/*
 * Converts arrays of route-client rows with the local Converter settings. Each row links a client
 * to a route and carries an Orden value, name, coordinates, route and zone names, an optional
 * visit date, pending counts and a state id.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace PrisaRelRutasClientes
{
    public class RutasClientesModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdRuta")]
        public int IdRuta { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("Orden")]
        public int Orden { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        /// <summary>
        /// Kept as text exactly as sent; nothing in this class converts it to a number.
        /// </summary>
        [JsonProperty("Latitud")]
        public string Latitud { get; set; }

        /// <summary>
        /// Bound to the lowercase key "longitud", which is what ToJson writes, while Latitud above
        /// uses a capitalised key.
        /// </summary>
        [JsonProperty("longitud")]
        public string Longitud { get; set; }

        [JsonProperty("Ruta")]
        public string Ruta { get; set; }

        [JsonProperty("Zona")]
        public string Zona { get; set; }
        /// <summary>
        /// Null when the JSON has no visit value; a string without an offset is read as UTC.
        /// </summary>
        [JsonProperty("FechaVisita")]
        public DateTime? FechaVisita { get; set; }
        /// <summary>
        /// A non-nullable count, so a null or absent value leaves 0 and a zero cannot be told apart
        /// from a missing count. Pendientes below behaves the same.
        /// </summary>
        [JsonProperty("PedidosPendientes")]
        public int PedidosPendientes { get; set; }
        [JsonProperty("Pendientes")]
        public int Pendientes { get; set; }
        [JsonProperty("IdEstadoCliente")]
        public int IdEstadoCliente { get; set; }

        public static RutasClientesModel[] FromJson(string json) => JsonConvert.DeserializeObject<RutasClientesModel[]>(json, Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this RutasClientesModel[] self) => JsonConvert.SerializeObject(self, Converter.Settings);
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
                new IsoDateTimeConverter
                {
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }

}
