/*
 * Holds the user record that the login response also embeds, together with app settings such as
 * text lines, visibility flags, numeric type codes, sales day windows, logos and a set of nullable
 * total flags. One instance is converted to and from a single JSON object through the local
 * Converter settings.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Xamarin.Forms;

namespace PrisaRelUsuario
{
    public class UsuarioModel
    {
        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("Nombre")]
        public string Nombre { get; set; }

        [JsonProperty("Apellidos")]
        public string Apellidos { get; set; }

        /// <summary>
        /// Typed object, so a JSON number arrives as a boxed long or double, a string as a string
        /// and a nested object as a JObject; callers must check the runtime type before using it.
        /// </summary>
        [JsonProperty("Telefono")]
        public object Telefono { get; set; }

        [JsonProperty("TelefonoMovil")]
        public object TelefonoMovil { get; set; }

        [JsonProperty("Cargo")]
        public string Cargo { get; set; }

        [JsonProperty("NombreAcceso")]
        public string NombreAcceso { get; set; }

        [JsonProperty("Clave")]
        public string Clave { get; set; }

        /// <summary>
        /// Non-nullable, so an absent or null lock date leaves DateTimeOffset.MinValue rather than
        /// null.
        /// </summary>
        [JsonProperty("FechaBloqueo")]
        public DateTimeOffset FechaBloqueo { get; set; }

        [JsonProperty("IdEstado")]
        public int IdEstado { get; set; }

        [JsonProperty("IdRol")]
        public int IdRol { get; set; }

        [JsonProperty("IdTrabajador")]
        public int IdTrabajador { get; set; }

        [JsonProperty("Token")]
        public string Token { get; set; }

        [JsonProperty("Almacen")]
        public string Almacen { get; set; }

        /// <summary>
        /// A plain DateTime that goes through the ISO converter, so an offset-less string is
        /// interpreted as UTC.
        /// </summary>
        [JsonProperty("FechaTrabajo")]
        public DateTime FechaTrabajo { get; set; }

        [JsonProperty("IdAlmacen")]
        public int IdAlmacen { get; set; }

        [JsonProperty("IdNotificacion")]
        public string IdNotificacion { get; set; }

        [JsonProperty("Linea1")]
        public string Linea1 { get; set; }

        [JsonProperty("Linea2")]
        public string Linea2 { get; set; }

        [JsonProperty("Linea3")]
        public string Linea3 { get; set; }

        [JsonProperty("Linea4")]
        public string Linea4 { get; set; }

        /// <summary>
        /// Plain bools: a null or missing flag reads as false, unlike the bool? flags further down,
        /// which keep null.
        /// </summary>
        [JsonProperty("Visible1")]
        public bool Visible1 { get; set; }

        [JsonProperty("Visible2")]
        public bool Visible2 { get; set; }

        [JsonProperty("Visible3")]
        public bool Visible3 { get; set; }

        [JsonProperty("Visible4")]
        public bool Visible4 { get; set; }

        [JsonProperty("Tipo1")]
        public int Tipo1 { get; set; }

        [JsonProperty("Tipo2")]
        public int Tipo2 { get; set; }

        [JsonProperty("Tipo3")]
        public int Tipo3 { get; set; }

        [JsonProperty("Tipo4")]
        public int Tipo4 { get; set; }

        [JsonProperty("TipoGeneral")]
        public int TipoGeneral { get; set; }

        [JsonProperty("VersionAPP")]
        public string VersionAPP { get; set; }

        [JsonProperty("MensajeAPP")]
        public string MensajeAPP { get; set; }

        [JsonProperty("MensajeVisible")]
        public bool MensajeVisible { get; set; }
        [JsonProperty("TiempoEliminadoAlbaran")]
        public int TiempoEliminadoAlbaran { get; set; }
        [JsonProperty("HorasComienzoVenta")]
        public int HorasComienzoVenta { get; set; }
        /// <summary>
        /// Nullable flag: null means the JSON gave no value, and ToJson omits the key, so callers
        /// need a rule for null that is separate from false.
        /// </summary>
        [JsonProperty("ImpresionNIFAlbaran")]
        public bool? ImpresionNIFAlbaran { get; set; }
        [JsonProperty("ImpresionHoraAlbaran")]
        public bool? ImpresionHoraAlbaran { get; set; }

        [JsonProperty("AvisoMetrosVentas")]
        public int AvisoMetrosVentas { get; set; }

        [JsonProperty("ActivarAvisoMetrosVentas")]
        public bool? ActivarAvisoMetrosVentas { get; set; }

        /// <summary>
        /// Json.NET reads and writes byte arrays as base64 strings; a null logo stays null and is
        /// left out of the output.
        /// </summary>
        [JsonProperty("Logo")]
        public byte[] Logo { get; set; }

        [JsonProperty("Logo2")]
        public byte[] Logo2 { get; set; }
        /// <summary>
        /// Plain ints: a missing value reads as 0, the same as an explicit zero.
        /// </summary>
        [JsonProperty("DiasAnterioresVentas")]
        public int DiasAnterioresVentas { get; set; }

        [JsonProperty("DiasPosterioresVentas")]
        public int DiasPosterioresVentas { get; set; }
        [JsonProperty("EsFacturaSimplificada")]
        public bool? EsFacturaSimplificada { get; set; }

        /// <summary>
        /// Like the other Total flags, each can be true, false or null, and only the non-null ones
        /// are written back.
        /// </summary>
        [JsonProperty("TotalGasto")]
        public bool? TotalGasto { get; set; }

        [JsonProperty("TotalPdteCobrado")]
        public bool? TotalPdteCobrado { get; set; }

        [JsonProperty("TotalCobrado")]
        public bool? TotalCobrado { get; set; }

        [JsonProperty("TotalPendiente")]
        public bool? TotalPendiente { get; set; }

        [JsonProperty("TotalVales")]
        public bool? TotalVales { get; set; }

        [JsonProperty("TotalPdteDevAbonado")]
        public bool? TotalPdteDevAbonado { get; set; }

        [JsonProperty("TotalDevolucion")]
        public bool? TotalDevolucion { get; set; }

        [JsonProperty("TotalPdteDev")]
        public bool? TotalPdteDev { get; set; }

        [JsonProperty("TotalValesDev")]
        public bool? TotalValesDev { get; set; }

        [JsonProperty("TotalVentasDiarias")]
        public bool? TotalVentasDiarias { get; set; }

        [JsonProperty("TotalFacturasCobradas")]
        public bool? TotalFacturasCobradas { get; set; }

        [JsonProperty("TotalAEntregar")]
        public bool? TotalAEntregar { get; set; }
        [JsonProperty("TotalComision")]
        public bool? TotalComision { get; set; }
        /// <summary>
        /// Parses one JSON object; a top-level array throws, and a JSON null returns null.
        /// </summary>
        public static UsuarioModel FromJson(string json) => JsonConvert.DeserializeObject<UsuarioModel>(json, Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Writes the instance with nulls left out, so null strings, nullable flags and logos
        /// produce no keys at all.
        /// </summary>
        public static string ToJson(this UsuarioModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// GastosModel also references these settings, so they must stay visible to that namespace,
        /// and any option changed here also changes how expenses are serialized.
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
                    // Applies to DateTime and DateTimeOffset properties alike, so FechaBloqueo and
                    // FechaTrabajo both get the UTC assumption.
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }
}
