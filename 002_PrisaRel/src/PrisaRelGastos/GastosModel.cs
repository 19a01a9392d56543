/*
 * Carries expense records between JSON text and objects, always as arrays at the top level. It
 * borrows the serializer settings declared next to the user model instead of keeping its own, so
 * editing those settings also changes how expenses are read and written.
 */
using System;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelGastos
{
    public class GastosModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }
        [JsonProperty("IdTipoGasto")]
        public int IdTipoGasto { get; set; }
        [JsonProperty("Precio")]
        public double Precio { get; set; }
        [JsonProperty("Fecha")]
        public DateTimeOffset Fecha { get; set; }
        [JsonProperty("IdEmpleado")]
        public int IdEmpleado { get; set; }
        [JsonProperty("Observaciones")]
        public string Observaciones { get; set; }
        [JsonProperty("IdVehiculo")]
        public int? IdVehiculo { get; set; }
        [JsonProperty("Kilometros")]
        public int? Kilometros { get; set; }
        [JsonProperty("FechaAlta")]
        public DateTimeOffset FechaAlta { get; set; }
        [JsonProperty("GastoEmpleado")]
        public bool GastoEmpleado { get; set; }
        public static GastosModel[] FromJson(string json) => JsonConvert.DeserializeObject<GastosModel[]>(json, PrisaRelUsuario.Converter.Settings);
    }
    public static class Serialize
    {
        public static string ToJson(this GastosModel[] self) => JsonConvert.SerializeObject(self, PrisaRelUsuario.Converter.Settings);
    }
}
