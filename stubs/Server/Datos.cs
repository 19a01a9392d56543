// Stand-in for the app's REST server (stubs/Server): the in-memory data, seeded from datos.json.
// One public class, Datos, holds everything; later routes add their lists to it (it is partial, so a
// later file may add members). Keys in datos.json are the property names below (matched without case).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>
    /// Everything the server knows. Routes lock <see cref="Bloqueo"/> while they read or change it;
    /// tests may read and change it directly (between requests, or under the same lock).
    /// </summary>
    public partial class Datos
    {
        /// <summary>Company data returned with every login (printed on simplified invoices).</summary>
        public string Nif { get; set; }
        public string RazonSocial { get; set; }

        /// <summary>Company codes known to the directory (GET /directorio/url?codigo=), compared without case.</summary>
        public List<string> CodigosEmpresa { get; set; } = new List<string>();

        /// <summary>Hours a token stays valid after it is issued (login or refresh).</summary>
        public double HorasToken { get; set; } = 8;

        public List<Almacen> Almacenes { get; set; } = new List<Almacen>();

        public List<Usuario> Usuarios { get; set; } = new List<Usuario>();

        /// <summary>Push registrations stored by PUT /api/AppRegistrosNotificaciones.</summary>
        public List<RegistroNotificacion> RegistrosNotificaciones { get; set; } = new List<RegistroNotificacion>();

        /// <summary>Issued tokens → session (user, expiry). Not read from datos.json.</summary>
        [JsonIgnore]
        public Dictionary<string, Sesion> Sesiones { get; } = new Dictionary<string, Sesion>(StringComparer.Ordinal);

        /// <summary>Every request received, in order (method, path, query, body, status). Not read from datos.json.</summary>
        [JsonIgnore]
        public List<PeticionRecibida> Peticiones { get; } = new List<PeticionRecibida>();

        /// <summary>Lock taken by every route around its use of the data.</summary>
        [JsonIgnore]
        public object Bloqueo { get; } = new object();

        /// <summary>Secret used to sign the JWT-like tokens (random per server unless datos.json sets it).</summary>
        public string ClaveFirmaToken { get; set; } = Guid.NewGuid().ToString("N");

        /// <summary>The default seed file: datos.json beside the server's binaries.</summary>
        public static string RutaPorDefecto => Path.Combine(AppContext.BaseDirectory, "datos.json");

        /// <summary>Reads a seed file (null → <see cref="RutaPorDefecto"/>).</summary>
        public static Datos Cargar(string ruta = null)
        {
            string texto = File.ReadAllText(ruta ?? RutaPorDefecto);
            return Desde(texto);
        }

        /// <summary>Builds the data from the text of a seed file.</summary>
        public static Datos Desde(string json)
        {
            var ajustes = new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
            };
            return JsonConvert.DeserializeObject<Datos>(json, ajustes) ?? new Datos();
        }

        /// <summary>The user with that access name (compared without case), or null.</summary>
        public Usuario UsuarioPorNombre(string nombreAcceso) =>
            Usuarios.FirstOrDefault(u => string.Equals(u.NombreAcceso?.Trim(), nombreAcceso?.Trim(), StringComparison.OrdinalIgnoreCase));

        public Usuario UsuarioPorId(int id) => Usuarios.FirstOrDefault(u => u.Id == id);
    }

    /// <summary>
    /// A user. Every property except <see cref="Permisos"/> is a key of the app's UsuarioModel and goes out,
    /// with that name, in the login answer. <see cref="NombreAcceso"/> is the login name and <see cref="Clave"/>
    /// the password (the app keeps the returned Clave for fingerprint login).
    /// </summary>
    public class Usuario
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Telefono { get; set; }
        public string TelefonoMovil { get; set; }
        public string Cargo { get; set; }
        public string NombreAcceso { get; set; }
        public string Clave { get; set; }
        public DateTimeOffset? FechaBloqueo { get; set; }
        /// <summary>2 = blocked (login answers, the app shows "Usuario bloqueado.", tokens are refused).</summary>
        public int IdEstado { get; set; } = 1;
        /// <summary>1 = administrator.</summary>
        public int IdRol { get; set; }
        public int IdTrabajador { get; set; }
        /// <summary>Not stored: each login puts the fresh token here in the answer.</summary>
        public string Token { get; set; }
        /// <summary>Name of the warehouse/vehicle of the working day.</summary>
        public string Almacen { get; set; }
        /// <summary>Working date. In datos.json: "hoy", "hoy-N", "hoy+N" or a date (yyyy-MM-dd).
        /// Sent as local midnight with the server's offset (yyyy-MM-ddT00:00:00+hh:mm), see FechaTrabajoConverter.</summary>
        [JsonConverter(typeof(FechaTrabajoConverter))]
        public DateTime FechaTrabajo { get; set; } = DateTime.Today;
        public int IdAlmacen { get; set; }
        public string IdNotificacion { get; set; }
        public string Linea1 { get; set; }
        public string Linea2 { get; set; }
        public string Linea3 { get; set; }
        public string Linea4 { get; set; }
        public bool Visible1 { get; set; }
        public bool Visible2 { get; set; }
        public bool Visible3 { get; set; }
        public bool Visible4 { get; set; }
        public int Tipo1 { get; set; }
        public int Tipo2 { get; set; }
        public int Tipo3 { get; set; }
        public int Tipo4 { get; set; }
        public int TipoGeneral { get; set; }
        /// <summary>The app accepts only "2.5.3".</summary>
        public string VersionAPP { get; set; } = "2.5.3";
        public string MensajeAPP { get; set; }
        public bool MensajeVisible { get; set; }
        public int TiempoEliminadoAlbaran { get; set; }
        /// <summary>Must be non-zero or every sale is refused by the app.</summary>
        public int HorasComienzoVenta { get; set; } = 48;
        public bool? ImpresionNIFAlbaran { get; set; }
        public bool? ImpresionHoraAlbaran { get; set; }
        public int AvisoMetrosVentas { get; set; }
        public bool? ActivarAvisoMetrosVentas { get; set; }
        public byte[] Logo { get; set; }
        public byte[] Logo2 { get; set; }
        public int DiasAnterioresVentas { get; set; } = 1;
        public int DiasPosterioresVentas { get; set; } = 1;
        public bool? EsFacturaSimplificada { get; set; }
        public bool? TotalGasto { get; set; }
        public bool? TotalPdteCobrado { get; set; }
        public bool? TotalCobrado { get; set; }
        public bool? TotalPendiente { get; set; }
        public bool? TotalVales { get; set; }
        public bool? TotalPdteDevAbonado { get; set; }
        public bool? TotalDevolucion { get; set; }
        public bool? TotalPdteDev { get; set; }
        public bool? TotalValesDev { get; set; }
        public bool? TotalVentasDiarias { get; set; }
        public bool? TotalFacturasCobradas { get; set; }
        public bool? TotalAEntregar { get; set; }
        public bool? TotalComision { get; set; }

        /// <summary>Server only: permission ids (IdPermiso) of this user.</summary>
        public List<int> Permisos { get; set; } = new List<int>();

        /// <summary>Keys of this class that are not part of the app's UsuarioModel (left out of answers).</summary>
        public static readonly string[] ClavesSoloServidor = { nameof(Permisos) };
    }

    /// <summary>A warehouse; keys as the app's WAPPAlmacenModel (IdTrabajador/ActivoEmpleado are filled per user in the login answer).</summary>
    public class Almacen
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public bool Activo { get; set; } = true;
        /// <summary>Spelled as the app's key. 2 = vehicle (offered in the working-day popup).</summary>
        public int IdTipoAmacen { get; set; }
        /// <summary>"Fijo" or "Vehiculo".</summary>
        public string Tipo { get; set; }
    }

    /// <summary>A device's push registration; keys as the app's AppRegistroNotificaciones.</summary>
    public class RegistroNotificacion
    {
        /// <summary>Server-assigned row id (the app sends its user id here; it is not kept).</summary>
        public int Id { get; set; }
        public int IdUsuario { get; set; }
        public string IdDispositivo { get; set; }
        public string TokenAndroid { get; set; }
        public List<string> Etiquetas { get; set; }
    }

    /// <summary>An issued token.</summary>
    public class Sesion
    {
        public string Token { get; set; }
        /// <summary>Usuario.Id of the owner.</summary>
        public int IdUsuario { get; set; }
        public DateTime EmitidoUtc { get; set; }
        public DateTime CaducaUtc { get; set; }
        public bool Activa(DateTime ahoraUtc) => ahoraUtc < CaducaUtc;
    }

    /// <summary>One request as received (for tests to see what the app sent).</summary>
    public class PeticionRecibida
    {
        public string Metodo { get; set; }
        public string Ruta { get; set; }
        public string Consulta { get; set; }
        public string Autorizacion { get; set; }
        public string Cuerpo { get; set; }
        public int Estado { get; set; }
        public override string ToString() => $"{Metodo} {Ruta}{Consulta} -> {Estado}";
    }

    /// <summary>
    /// Reads "hoy", "hoy-N", "hoy+N" or a date; writes that day's midnight with the server's local offset
    /// (e.g. 2024-03-05T00:00:00+01:00). The app reads offset-free dates as UTC and converts them to device
    /// time, so an explicit offset is needed: a device in the server's time zone (the phone stand-in, the
    /// tests) gets exactly local midnight of that day, whatever the zone.
    /// </summary>
    public class FechaTrabajoConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(DateTime);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value is DateTime dt) return dt.Date;
            if (reader.Value is DateTimeOffset dto) return dto.Date;
            string s = reader.Value?.ToString()?.Trim();
            if (string.IsNullOrEmpty(s)) return DateTime.Today;
            if (s.StartsWith("hoy", StringComparison.OrdinalIgnoreCase))
            {
                string resto = s.Substring(3).Replace(" ", "");
                int dias = resto.Length == 0 ? 0 : int.Parse(resto, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                return DateTime.Today.AddDays(dias);
            }
            return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces).Date;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dia = DateTime.SpecifyKind(((DateTime)value).Date, DateTimeKind.Local);
            writer.WriteValue(new DateTimeOffset(dia).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture));
        }
    }
}
