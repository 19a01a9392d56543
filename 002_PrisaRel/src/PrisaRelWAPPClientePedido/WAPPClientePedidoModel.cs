/*
 * Reads and writes JSON arrays of WAPPClientePedidoModel rows through FromJson and the ToJson
 * extension, using this namespace's Converter.Settings. Each row carries ids paired with display
 * strings for client, product, priority and several employees, together with dates, times, a
 * Servido flag, a Cantidad, and Latitud and Longitud strings.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelWAPPClientePedido
{
    public partial class WAPPClientePedidoModel
    {
        [JsonProperty("ABrv", NullValueHandling = NullValueHandling.Ignore)]
        public string ABrv { get; set; }

        [JsonProperty("Zona", NullValueHandling = NullValueHandling.Ignore)]
        public string Zona { get; set; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdCliente")]
        public int IdCliente { get; set; }

        [JsonProperty("Pedido")]
        public string Pedido { get; set; }

        [JsonProperty("IdEmpleadoPedido")]
        public int IdEmpleadoPedido { get; set; }

        /// <summary>
        /// FechaPedido and FechaRegistroPedido are parsed by IsoDateTimeConverter, so a string
        /// without an offset is taken as UTC.
        /// </summary>
        [JsonProperty("FechaPedido")]
        public DateTimeOffset FechaPedido { get; set; }

        [JsonProperty("Servido")]
        public bool Servido { get; set; }

        /// <summary>
        /// FechaServido and IdEmpleadoServido are nullable: a null stays null instead of a default,
        /// and ToJson omits their keys while they are null.
        /// </summary>
        [JsonProperty("FechaServido")]
        public DateTimeOffset? FechaServido { get; set; }

        [JsonProperty("IdEmpleadoServido")]
        public int? IdEmpleadoServido { get; set; }

        [JsonProperty("EmpleadoServido")]
        public string EmpleadoServido { get; set; }

        [JsonProperty("EmpleadoPedido")]
        public string EmpleadoPedido { get; set; }

        [JsonProperty("Cliente")]
        public string Cliente { get; set; }

        /// <summary>
        /// HoraServido is not nullable, so a null or absent value reads as TimeSpan.Zero and is
        /// written back as "00:00:00", even when FechaServido is null.
        /// </summary>
        [JsonProperty("HoraServido")]
        public TimeSpan HoraServido { get; set; }

        [JsonProperty("Producto", NullValueHandling = NullValueHandling.Ignore)]
        public string Producto { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }

        [JsonProperty("HoraPedido")]
        public TimeSpan HoraPedido { get; set; }

        [JsonProperty("IdPrioridad")]
        public int IdPrioridad { get; set; }

        [JsonProperty("Prioridad")]
        public string Prioridad { get; set; }

        [JsonProperty("FechaRegistroPedido")]
        public DateTimeOffset FechaRegistroPedido { get; set; }

        [JsonProperty("IdEmpleadoAsignado")]
        public int? IdEmpleadoAsignado { get; set; }

        [JsonProperty("EmpleadoAsignado")]
        public string EmpleadoAsignado { get; set; }


        /// <summary>
        /// Latitud and Longitud are held as strings, so their text is read and written unchanged
        /// and no numeric check happens here.
        /// </summary>
        [JsonProperty("Latitud")]
        public string Latitud { get; set; }

        [JsonProperty("Longitud")]
        public string Longitud { get; set; }

    }

    public partial class WAPPClientePedidoModel
    {
        public static WAPPClientePedidoModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPClientePedidoModel[]>(json, PrisaRelWAPPClientePedido.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPClientePedidoModel[] self) => JsonConvert.SerializeObject(self, PrisaRelWAPPClientePedido.Converter.Settings);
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
