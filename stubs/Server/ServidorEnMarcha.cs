// Stand-in for the app's REST server (stubs/Server): a started in-process server, for tests.
//   using var srv = ServidorEnMarcha.Iniciar();       // 127.0.0.1, free port, datos.json beside the binaries
//   srv.Url / srv.ApiUrl / srv.DirectorioUrl / srv.Datos
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

namespace Server
{
    public sealed class ServidorEnMarcha : IDisposable, IAsyncDisposable
    {
        /// <summary>The running app.</summary>
        public WebApplication App { get; }

        /// <summary>The in-memory data the routes use (read or change it from tests).</summary>
        public Datos Datos { get; }

        /// <summary>Bound address, e.g. "http://127.0.0.1:41234" (no trailing slash).</summary>
        public string Url { get; }

        /// <summary>The app's ApiUrl: Url + "/api".</summary>
        public string ApiUrl => Url + Servidor.PrefijoApi;

        /// <summary>What the app's LoginPage.server should be: Url + "/directorio" (the app asks {this}/url?codigo=CODE).</summary>
        public string DirectorioUrl => Url + Servidor.PrefijoDirectorio;

        private ServidorEnMarcha(WebApplication app)
        {
            App = app;
            Datos = Servidor.DatosDe(app);
            Url = Servidor.Direccion(app);
        }

        /// <summary>Starts a server on 127.0.0.1 and a free port, data from <paramref name="datosPath"/> (null → datos.json).
        /// Quiet unless <paramref name="consola"/>: what it received is in Datos.Peticiones.</summary>
        public static ServidorEnMarcha Iniciar(string datosPath = null, bool consola = false) => Iniciar(Datos.Cargar(datosPath), consola);

        /// <summary>Starts a server on 127.0.0.1 and a free port with the given data.</summary>
        public static ServidorEnMarcha Iniciar(Datos datos, bool consola = false)
        {
            var app = Servidor.Crear(new[] { "--urls", "http://127.0.0.1:0" }, datos, consola);
            app.StartAsync().GetAwaiter().GetResult();
            return new ServidorEnMarcha(app);
        }

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

        public async ValueTask DisposeAsync()
        {
            try { await App.StopAsync(TimeSpan.FromSeconds(5)); } catch (ObjectDisposedException) { }
            await App.DisposeAsync();
        }
    }
}
