// Stand-in for the app's REST server (stubs/Server): company-code directory, login, start from a
// notification, token check and token refresh: the server address and the session
// every other route asks for.
//
// Token rules: a login or a refresh issues a new JWT-like token (HS256-signed, three base64url
// parts, payload with sub/id/IdTrabajador/iat/exp/jti) valid for Datos.HorasToken hours (8 by default). The
// server only trusts its own list Datos.Sesiones: a token is valid while it is listed, not expired and its
// user is not blocked (IdEstado 2). A refresh does NOT invalidate the old token: it stays valid until its own
// expiry (the app refreshes on every page's OnAppearing while earlier requests may still carry the old token).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public static partial class Servidor
    {
        private static void MapearDirectorio(WebApplication app)
        {
            // GET {LoginPage.server}/url?codigo=CODE → the API base URL as a JSON string; 404 for an unknown or empty code.
            app.MapGet(PrefijoDirectorio + "/url", (HttpContext ctx) =>
            {
                var datos = DatosDe(ctx);
                string codigo = Consulta(ctx.Request, "codigo")?.Trim();
                bool conocido;
                lock (datos.Bloqueo)
                    conocido = !string.IsNullOrEmpty(codigo) &&
                               datos.CodigosEmpresa.Any(c => string.Equals(c?.Trim(), codigo, StringComparison.OrdinalIgnoreCase));
                if (!conocido) return NoEncontrado();
                var req = ctx.Request;
                return Json(req.Scheme + "://" + req.Host.Value + req.PathBase.Value + PrefijoApi);
            });
        }

        private static void MapearLogin(WebApplication app)
        {
            // POST login/login {"UserName","Password"} → LoginConsulta; 401 "{}" for an unknown user or a wrong password.
            app.MapPost(PrefijoApi + "/login/login", async (HttpContext ctx) =>
            {
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<JObject>(ctx.Request);
                string nombre = Campo(cuerpo, "UserName");
                string clave = Campo(cuerpo, "Password");
                lock (datos.Bloqueo)
                {
                    var usuario = datos.UsuarioPorNombre(nombre);
                    if (usuario == null || string.IsNullOrEmpty(clave) || usuario.Clave != clave)
                        return NoAutorizado();
                    string token = EmitirToken(datos, usuario);
                    return Json(RespuestaLogin(datos, usuario, token));
                }
            });

            // POST login/loginnotification AppRegistroNotificaciones → LoginConsulta of the registration's user
            // (matched by IdDispositivo + TokenAndroid); 404 when no such registration.
            app.MapPost(PrefijoApi + "/login/loginnotification", async (HttpContext ctx) =>
            {
                var datos = DatosDe(ctx);
                var cuerpo = await LeerCuerpo<RegistroNotificacion>(ctx.Request);
                if (cuerpo == null || string.IsNullOrEmpty(cuerpo.IdDispositivo)) return NoEncontrado();
                lock (datos.Bloqueo)
                {
                    var registro = datos.RegistrosNotificaciones.FirstOrDefault(r =>
                        r.IdDispositivo == cuerpo.IdDispositivo && r.TokenAndroid == cuerpo.TokenAndroid);
                    var usuario = registro == null ? null : datos.UsuarioPorId(registro.IdUsuario);
                    if (usuario == null) return NoEncontrado();
                    string token = EmitirToken(datos, usuario);
                    return Json(RespuestaLogin(datos, usuario, token));
                }
            });

            // login/auth_test (GET and POST) → 200 "{}" for a valid token, else 401.
            Func<HttpContext, Task<IResult>> pruebaToken = async ctx =>
            {
                var datos = DatosDe(ctx);
                string token = await TokenDeLaPeticion(ctx.Request);
                return UsuarioDelToken(datos, token) == null ? NoAutorizado() : Json(new JObject());
            };
            app.MapMethods(PrefijoApi + "/login/auth_test", new[] { "GET", "POST" }, pruebaToken);

            // login/token_refresh (GET and POST) → 200 with a new token as a JSON string; 401 for an unknown/expired token.
            Func<HttpContext, Task<IResult>> refrescaToken = async ctx =>
            {
                var datos = DatosDe(ctx);
                string token = await TokenDeLaPeticion(ctx.Request);
                lock (datos.Bloqueo)
                {
                    var usuario = UsuarioDelToken(datos, token);
                    if (usuario == null) return NoAutorizado();
                    string nuevo = EmitirToken(datos, usuario);
                    return Json(nuevo);
                }
            };
            app.MapMethods(PrefijoApi + "/login/token_refresh", new[] { "GET", "POST" }, refrescaToken);
        }

        /// <summary>
        /// The full LoginConsulta answer: nif, razonSocial, usuario (every UsuarioModel key, Token = the given
        /// token), almacenes (every warehouse, as WAPPAlmacenModel for this worker), permisos (WAPPUsuarioPermisoModel).
        /// </summary>
        public static JObject RespuestaLogin(Datos datos, Usuario usuario, string token)
        {
            var serializador = JsonSerializer.CreateDefault();
            var jUsuario = JObject.FromObject(usuario, serializador);
            foreach (string clave in Usuario.ClavesSoloServidor) jUsuario.Remove(clave);
            jUsuario["Token"] = token;

            var almacenes = AlmacenesDe(datos, usuario);
            var permisos = new JArray(usuario.Permisos.Select((idPermiso, i) => new JObject
            {
                ["Id"] = usuario.Id * 1000 + i + 1,
                ["IdPermiso"] = idPermiso,
                ["Activo"] = true,
                ["IdTrabajador"] = usuario.IdTrabajador,
            }));
            return new JObject
            {
                ["nif"] = datos.Nif,
                ["razonSocial"] = datos.RazonSocial,
                ["usuario"] = jUsuario,
                ["almacenes"] = almacenes,
                ["permisos"] = permisos,
            };
        }

        /// <summary>Every warehouse, as WAPPAlmacenModel for this worker (his, active for him).</summary>
        public static JArray AlmacenesDe(Datos datos, Usuario usuario) =>
            new JArray(datos.Almacenes.Select(a => new JObject
            {
                ["Id"] = a.Id,
                ["Nombre"] = a.Nombre,
                ["Activo"] = a.Activo,
                ["IdTipoAmacen"] = a.IdTipoAmacen,
                ["Tipo"] = a.Tipo,
                ["IdTrabajador"] = usuario.IdTrabajador,
                ["ActivoEmpleado"] = true,
            }));

        /// <summary>Issues a new token for the user, valid Datos.HorasToken hours, and lists it in Datos.Sesiones.</summary>
        public static string EmitirToken(Datos datos, Usuario usuario)
        {
            lock (datos.Bloqueo)
            {
                var ahora = DateTime.UtcNow;
                var caduca = ahora.AddHours(datos.HorasToken);
                string cabecera = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
                var carga = new JObject
                {
                    ["sub"] = usuario.NombreAcceso,
                    ["id"] = usuario.Id,
                    ["IdTrabajador"] = usuario.IdTrabajador,
                    ["iat"] = new DateTimeOffset(ahora).ToUnixTimeSeconds(),
                    ["exp"] = new DateTimeOffset(caduca).ToUnixTimeSeconds(),
                    ["jti"] = Guid.NewGuid().ToString("N"),
                };
                string cuerpo = Base64Url(Encoding.UTF8.GetBytes(carga.ToString(Formatting.None)));
                using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(datos.ClaveFirmaToken ?? ""));
                string firma = Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(cabecera + "." + cuerpo)));
                string token = cabecera + "." + cuerpo + "." + firma;
                datos.Sesiones[token] = new Sesion { Token = token, IdUsuario = usuario.Id, EmitidoUtc = ahora, CaducaUtc = caduca };
                return token;
            }
        }

        /// <summary>Bearer token, or else (auth_test / token_refresh only) a token in the body: a JSON string, {"token": …} or bare text.</summary>
        private static async Task<string> TokenDeLaPeticion(HttpRequest req)
        {
            string token = TokenBearer(req);
            if (token != null) return token;
            string texto = (await LeerTexto(req))?.Trim();
            if (string.IsNullOrEmpty(texto)) return null;
            try
            {
                var valor = JToken.Parse(texto);
                if (valor.Type == JTokenType.String) return ((string)valor)?.Trim();
                if (valor is JObject o) return Campo(o, "token") ?? Campo(o, "accessToken");
                return null;
            }
            catch (JsonException)
            {
                return texto.Trim('"');
            }
        }

        /// <summary>A string field of a JSON object, key matched without case; null when absent.</summary>
        private static string Campo(JObject o, string clave)
        {
            var v = o?.GetValue(clave, StringComparison.OrdinalIgnoreCase);
            return v == null || v.Type == JTokenType.Null ? null : v.ToString();
        }

        private static string Base64Url(byte[] bytes) =>
            Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
