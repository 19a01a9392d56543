/*
 * Maps JSON arrays of WStockOrigenTrazabilidadDisponibilidad rows to objects and back; each row
 * links a stock id to an origin stock id with quantities, warehouse, product and action fields.
 * Here FromJson sits on the model's own partial class, and ToJson is an extension on the array.
 * Both pass this namespace's Converter.Settings to Json.NET.
 */
namespace PrisaRelWStockOrigenTrazabilidadDisponibilidad {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Globalization;
    
    public partial class WStockOrigenTrazabilidadDisponibilidad
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("IdStock")]
        public int IdStock { get; set; }

        [JsonProperty("IdStockOrigen")]
        public int IdStockOrigen { get; set; }

        [JsonProperty("Cantidad")]
        public int Cantidad { get; set; }

        [JsonProperty("IdEmpleadoAlta")]
        public int IdEmpleadoAlta { get; set; }

        /// <summary>
        /// DateTimeOffset keeps the offset given in the JSON. The ISO converter parses it with
        /// AssumeUniversal, so a string with no offset gets +00:00.
        /// </summary>
        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }

        /// <summary>
        /// CantidadUsada is long while the other quantities are int, so subtracting it from
        /// Cantidad gives a long result.
        /// </summary>
        [JsonProperty("CantidadUsada")]
        public long CantidadUsada { get; set; }

        [JsonProperty("CantidadDisponible")]
        public int CantidadDisponible { get; set; }

        [JsonProperty("IdStockOrigenPrecedente")]
        public int IdStockOrigenPrecedente { get; set; }

        [JsonProperty("Trazabilidad")]
        public string Trazabilidad { get; set; }

        [JsonProperty("IdAlmacen")]
        public int IdAlmacen { get; set; }

        /// <summary>
        /// Several keys are lower-case (almacen, usada, disponible). The attributes keep that
        /// casing on output even though the properties are PascalCase.
        /// </summary>
        [JsonProperty("almacen")]
        public string Almacen { get; set; }

        [JsonProperty("Producto")]
        public string Producto { get; set; }

        [JsonProperty("IdAccion")]
        public int IdAccion { get; set; }

        [JsonProperty("IdFlujo")]
        public int IdFlujo { get; set; }

        /// <summary>
        /// Non-nullable, so a null or missing usada key reads as false.
        /// </summary>
        [JsonProperty("usada")]
        public bool Usada { get; set; }

        [JsonProperty("disponible")]
        public int Disponible { get; set; }

        [JsonProperty("Accion")]
        public string Accion { get; set; }

        [JsonProperty("IdProducto")]
        public int IdProducto { get; set; }
    }

    public partial class WStockOrigenTrazabilidadDisponibilidad
    {
        public static WStockOrigenTrazabilidadDisponibilidad[] FromJson(string json) => JsonConvert.DeserializeObject<WStockOrigenTrazabilidadDisponibilidad[]>(json, PrisaRelWStockOrigenTrazabilidadDisponibilidad.Converter.Settings);
    }

    public static partial class Serialize
    {
        public static string ToJson(this WStockOrigenTrazabilidadDisponibilidad[] self) => JsonConvert.SerializeObject(self, PrisaRelWStockOrigenTrazabilidadDisponibilidad.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Same content as the settings in the other model namespaces, but a separate internal
        /// class, so changing it affects only this model's reads and writes.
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
