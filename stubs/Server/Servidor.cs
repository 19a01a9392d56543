// Stand-in for the app's REST server (stubs/Server): builds the ASP.NET Core app, maps the routes and holds
// the helpers every route uses (JSON answers, body reading, Bearer check). Routes live in the Rutas*.cs
// files as parts of this partial class; a new group of routes adds a file and one line in MapearRutas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
    public static partial class Servidor
    {
        /// <summary>Prefix of the app's API (its ApiUrl is http://HOST:PORT/api).</summary>
        public const string PrefijoApi = "/api";

        /// <summary>Prefix of the company-code directory (the app's LoginPage.server points here).</summary>
        public const string PrefijoDirectorio = "/directorio";

        /// <summary>
        /// Builds the app with its routes, data seeded from <paramref name="datosPath"/> (null → datos.json
        /// beside the binaries). Addresses come from args (--urls ...). Not started: call Run/StartAsync.
        /// </summary>
        public static WebApplication Crear(string[] args, string datosPath = null) =>
            Crear(args, Datos.Cargar(datosPath));

        /// <summary>
        /// Same, with data already built (tests may load and change it first). <paramref name="consola"/> false:
        /// nothing is logged to the console (requests are still listed in Datos.Peticiones).
        /// </summary>
        public static WebApplication Crear(string[] args, Datos datos, bool consola = true)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            if (consola) builder.Logging.AddSimpleConsole(o => { o.SingleLine = true; });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            builder.Logging.AddFilter("Server", LogLevel.Information);
            builder.Services.AddSingleton(datos);

            var app = builder.Build();
            app.Use(RegistrarPeticion);
            MapearRutas(app);
            return app;
        }

        /// <summary>Every route group. Later groups add one line here.</summary>
        private static void MapearRutas(WebApplication app)
        {
            MapearDirectorio(app);
            MapearLogin(app);
            MapearNotificaciones(app);
            MapearUsuarios(app);
            MapearClientes(app);
            MapearPredefinidos(app);
            MapearVisitas(app);
            MapearStocks(app);
            MapearPedidosPredefinidos(app);
            MapearMateriales(app);
            MapearGastos(app);
            MapearPendientes(app);
            MapearFacturas(app);
            MapearConsultas(app);
            MapearAcciones(app);
            MapearPedidos(app);
        }

        /// <summary>The data of a built app (the same object the routes use).</summary>
        public static Datos DatosDe(WebApplication app) => app.Services.GetRequiredService<Datos>();

        /// <summary>The first bound address of a started app, e.g. "http://127.0.0.1:41234" (real port when started on port 0).</summary>
        public static string Direccion(WebApplication app)
        {
            var feature = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
            string dir = feature?.Addresses.FirstOrDefault() ?? app.Urls.FirstOrDefault();
            return dir?.TrimEnd('/');
        }

        // ---------------------------------------------------------------- helpers for routes

        /// <summary>The data of the app serving this request.</summary>
        public static Datos DatosDe(HttpContext ctx) => ctx.RequestServices.GetRequiredService<Datos>();

        /// <summary>200 (or <paramref name="estado"/>) with <paramref name="valor"/> as JSON (Newtonsoft default settings: nulls written, keys as the property names / [JsonProperty]).</summary>
        public static IResult Json(object valor, int estado = 200) =>
            Results.Text(JsonConvert.SerializeObject(valor), "application/json; charset=utf-8", Encoding.UTF8, estado);

        /// <summary>A status with a plain-text body (e.g. 409 messages the app shows as they are).</summary>
        public static IResult Texto(string texto, int estado) =>
            Results.Text(texto ?? "", "text/plain; charset=utf-8", Encoding.UTF8, estado);

        /// <summary>401 with "{}".</summary>
        public static IResult NoAutorizado() => Results.Text("{}", "application/json; charset=utf-8", Encoding.UTF8, 401);

        /// <summary>404 with "{}".</summary>
        public static IResult NoEncontrado() => Results.Text("{}", "application/json; charset=utf-8", Encoding.UTF8, 404);

        /// <summary>The raw body text ("" when none).</summary>
        public static async Task<string> LeerTexto(HttpRequest req)
        {
            if (req.Body == null) return "";
            if (req.Body.CanSeek) req.Body.Position = 0;
            using var lector = new StreamReader(req.Body, Encoding.UTF8, true, 4096, leaveOpen: true);
            string texto = await lector.ReadToEndAsync();
            if (req.Body.CanSeek) req.Body.Position = 0;
            return texto;
        }

        /// <summary>The body parsed as JSON into T (property names matched without case); default(T) when empty or not valid.</summary>
        public static async Task<T> LeerCuerpo<T>(HttpRequest req)
        {
            string texto = await LeerTexto(req);
            if (string.IsNullOrWhiteSpace(texto)) return default;
            try
            {
                return JsonConvert.DeserializeObject<T>(texto, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException)
            {
                return default;
            }
        }

        /// <summary>The token of the Authorization header ("Bearer X"; quotes around X are dropped), or null.</summary>
        public static string TokenBearer(HttpRequest req)
        {
            string cabecera = req.Headers.Authorization.ToString();
            if (string.IsNullOrWhiteSpace(cabecera)) return null;
            cabecera = cabecera.Trim();
            if (cabecera.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                cabecera = cabecera.Substring(7);
            string token = cabecera.Trim().Trim('"').Trim();
            return token.Length == 0 ? null : token;
        }

        /// <summary>
        /// The user owning <paramref name="token"/> if the token was issued here, has not expired and the user is
        /// not blocked (IdEstado 2); otherwise null. Call under <c>datos.Bloqueo</c> or not: it locks itself.
        /// </summary>
        public static Usuario UsuarioDelToken(Datos datos, string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            lock (datos.Bloqueo)
            {
                if (!datos.Sesiones.TryGetValue(token, out var sesion)) return null;
                if (!sesion.Activa(DateTime.UtcNow)) return null;
                var usuario = datos.UsuarioPorId(sesion.IdUsuario);
                if (usuario == null || usuario.IdEstado == 2) return null;
                return usuario;
            }
        }

        /// <summary>
        /// The Bearer check for every route:
        /// <c>if (!Servidor.Autenticar(ctx, out var usuario, out var error)) return error;</c>
        /// → the user of a known, unexpired token, or a 401 result.
        /// </summary>
        public static bool Autenticar(HttpContext ctx, out Usuario usuario, out IResult error)
        {
            usuario = UsuarioDelToken(DatosDe(ctx), TokenBearer(ctx.Request));
            error = usuario == null ? NoAutorizado() : null;
            return usuario != null;
        }

        /// <summary>A query value by key (keys are matched without case), or null.</summary>
        public static string Consulta(HttpRequest req, string clave)
        {
            var v = req.Query[clave];
            return v.Count == 0 ? null : v.ToString();
        }

        /// <summary>A query date as the app sends it (MM-dd-yyyy), or null when the key is missing or not such a date.</summary>
        public static DateTime? FechaConsulta(HttpRequest req, string clave) =>
            DateTime.TryParseExact(Consulta(req, clave), "MM-dd-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia) ? dia : null;

        // ---------------------------------------------------------------- request log

        private static async Task RegistrarPeticion(HttpContext ctx, Func<Task> siguiente)
        {
            var datos = DatosDe(ctx);
            string cuerpo = null;
            if (ctx.Request.ContentLength > 0 || ctx.Request.Headers.ContainsKey("Transfer-Encoding"))
            {
                ctx.Request.EnableBuffering();
                cuerpo = await LeerTexto(ctx.Request);
            }
            await siguiente();
            var p = new PeticionRecibida
            {
                Metodo = ctx.Request.Method,
                Ruta = ctx.Request.Path.Value,
                Consulta = ctx.Request.QueryString.Value,
                Autorizacion = ctx.Request.Headers.Authorization.ToString(),
                Cuerpo = cuerpo,
                Estado = ctx.Response.StatusCode,
            };
            lock (datos.Bloqueo) datos.Peticiones.Add(p);
            ctx.RequestServices.GetRequiredService<ILoggerFactory>().CreateLogger("Server").LogInformation("{Peticion}", p.ToString());
        }
    }
}
