using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using PrisaRel.Phone;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrisaRel.Tests
{
    /// <summary>
    /// The server stand-in for one test class, with fresh data from datos.json. It always listens on
    /// the same port: the app builds Conexion.Url once per process, from the first server it is given.
    /// </summary>
    public sealed class ServidorPrueba : IDisposable
    {
        static readonly int puerto = PuertoLibre();

        public WebApplication App { get; }
        public Datos Datos { get; }
        public string Url => "http://127.0.0.1:" + puerto;

        public ServidorPrueba()
        {
            App = Servidor.Crear(new[] { "--urls", Url }, Datos.Cargar(null), false);
            App.StartAsync().GetAwaiter().GetResult();
            Datos = Servidor.DatosDe(App);
        }

        static int PuertoLibre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Dispose() => App.StopAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// A phone with an empty data folder pointed at the test server, as a user gets it on a new device.
    /// </summary>
    public abstract class PruebaTelefono : IClassFixture<ServidorPrueba>, IDisposable
    {
        protected readonly ServidorPrueba servidor;
        protected readonly string datos = Path.Combine(Path.GetTempPath(), "prisarel-" + Guid.NewGuid().ToString("N"));
        protected Telefono telefono;

        protected PruebaTelefono(ServidorPrueba servidor)
        {
            this.servidor = servidor;
            Nuevo();
        }

        /// <summary>Starts the app again on the same device, as a new process would (no session in memory).</summary>
        protected void Nuevo(string notificacion = null, string action = null)
        {
            telefono?.Dispose();
            LoginPage.usuario = new PrisaRelUsuario.UsuarioModel();
            telefono = new Telefono(datos, servidor.Url + "/directorio");
            telefono.Arrancar(notificacion, action);
        }

        protected string Hacer(params string[] comandos)
        {
            string pantalla = null;
            foreach (var c in comandos)
                pantalla = telefono.Ejecutar(c);
            return pantalla;
        }

        /// <summary>Configures the company code and logs in.</summary>
        protected string Entrar(string usuario, string clave = "1234") =>
            Hacer("type txtServidor PRISA", "tap Aceptar", "type nombreUsuarioEntry " + usuario, "type claveEntry " + clave, "tap Entrar");

        public void Dispose()
        {
            telefono.Dispose();
            try { Directory.Delete(datos, true); } catch (IOException) { }
        }
    }
}
