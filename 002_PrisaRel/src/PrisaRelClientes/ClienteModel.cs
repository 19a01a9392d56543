/*
 * Describes a client record as it arrives in JSON, and converts arrays of such records with
 * Json.NET. ClientesModel.FromJson reads an array and the Serialize.ToJson extension writes one.
 * Both use this namespace's own Converter.Settings, so the two directions agree on null and date
 * handling. The class is a flat property bag, and each JsonProperty fixes the wire name, so
 * renaming a C# property does not change the JSON.
 */
namespace PrisaRelClientes
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class ClientesModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Telefono")]
        public string Telefono { get; set; }

        [JsonProperty("Direccion")]
        public string Direccion { get; set; }

        [JsonProperty("CP")]
        public string Cp { get; set; }

        [JsonProperty("Email")]
        public string Email { get; set; }

        [JsonProperty("Observaciones")]
        public string Observaciones { get; set; }

        [JsonProperty("IdEstado")]
        public int IdEstado { get; set; }

        [JsonProperty("Estado")]
        public string Estado { get; set; }

        [JsonProperty("IdEstadoAlbaran")]
        public int IdEstadoAlbaran { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever arrives: a string stays a string, because
        /// dates are not parsed (see Settings); a whole number becomes a long; an object or array
        /// becomes a JObject or JArray. Callers must check the runtime type before using the value.
        /// </summary>
        [JsonProperty("NombreResponsable")]
        public object NombreResponsable { get; set; }

        [JsonProperty("ApellidosResponsable")]
        public object ApellidosResponsable { get; set; }

        [JsonProperty("DNIResponsable")]
        public object DniResponsable { get; set; }

        [JsonProperty("Gasolinera")]
        public bool Gasolinera { get; set; }

        [JsonProperty("NIF")]
        public string Nif { get; set; }

        [JsonProperty("RecargoEquivalencia")]
        public bool RecargoEquivalencia { get; set; }

        [JsonProperty("Poblacion")]
        public string Poblacion { get; set; }

        [JsonProperty("TipoCliente")]
        public string TipoCliente { get; set; }

        [JsonProperty("Zona")]
        public string Zona { get; set; }

        [JsonProperty("ListaAmarilla")]
        public bool ListaAmarilla { get; set; }

        [JsonProperty("RazonSocial")]
        public string RazonSocial { get; set; }

        [JsonProperty("Latitud")]
        public string Latitud { get; set; }

        [JsonProperty("Longitud")]
        public string Longitud { get; set; }

        /// <summary>
        /// Non-nullable int: with NullValueHandling.Ignore a JSON null is skipped, so the value
        /// stays 0 instead of failing. An absent key also gives 0.
        /// </summary>
        [JsonProperty("CantidadPendiente")]
        public int CantidadPendiente { get; set; }

        [JsonProperty("Seguimiento")]
        public bool Seguimiento { get; set; }

        [JsonProperty("AvisoAppActivo")]
        public bool AvisoAppActivo { get; set; }

        [JsonProperty("AvisoApp")]
        public string AvisoApp { get; set; }

        [JsonProperty("CreditoActivo")]
        public bool CreditoActivo { get; set; }

        /// <summary>
        /// Nullable, so an absent limit is kept as null. On output it is dropped from the JSON
        /// rather than written as 0.
        /// </summary>
        [JsonProperty("CreditoLimite")]
        public double? CreditoLimite { get; set; }

        [JsonProperty("ImpresionPrecioAlbaran")]
        public bool ImpresionPrecioAlbaran { get; set; }

        [JsonProperty("ImpresionIvaNoIncluido")]
        public bool? ImpresionIvaNoIncluido { get; set; }

        [JsonProperty("ImpresionPersonalizada")]
        public string ImpresionPersonalizada { get; set; }

        [JsonProperty("ActivarImpresionPersonalizada")]
        public bool? ActivarImpresionPersonalizada { get; set; }

        [JsonProperty("IdLogo")]
        public int? IdLogo { get; set; }

        [JsonProperty("EsFacturaSimplificada")]
        public bool? EsFacturaSimplificada { get; set; }

        /// <summary>
        /// Expects a top-level JSON array. A single object throws a JsonSerializationException, and
        /// the text null returns null.
        /// </summary>
        public static ClientesModel[] FromJson(string json) => JsonConvert.DeserializeObject<ClientesModel[]>(json, PrisaRelClientes.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this ClientesModel[] self) => JsonConvert.SerializeObject(self, PrisaRelClientes.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Matches the settings in the other PrisaRel namespaces. AssumeUniversal makes the ISO
        /// converter read a timestamp without an offset as UTC.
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
