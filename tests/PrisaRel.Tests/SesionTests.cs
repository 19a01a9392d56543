/*
 * Covers the session side of the phone app against the test server: setting the server code,
 * logging in, rejected logins, a server notice after login, expired sessions, fingerprint login,
 * choosing the workday's warehouse, logging out, and opening from a notification. Most tests log
 * in with Entrar and then give Hacer a list of scripted steps, asserting on the screen text it
 * returns. Nuevo comes before checks of what the app shows when it opens, with or without a
 * notification or action, and of what it kept from the previous run.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.Fingerprint;
using Xunit;

namespace PrisaRel.Tests
{
    public class SesionTests : PruebaTelefono
    {
        public SesionTests(ServidorPrueba servidor) : base(servidor) { }

        [Fact]
        public void ConfigurarServidorGuardaElCodigoYRechazaUnoDesconocido()
        {
            // An unknown code is refused; the valid one is then typed and accepted.
            Assert.Contains("Código no válido", Hacer("type txtServidor NOEXISTE", "tap Aceptar"));
            Hacer("answer OK", "type txtServidor PRISA", "tap Aceptar");

            // On the next start no setup popup appears, the configuration page shows the saved
            // code, and a normal login reaches the home page.
            Nuevo();
            Assert.DoesNotContain("POPUP", telefono.Pantalla());
            Assert.Contains("Entry txtServidor: \"PRISA\"", Hacer("tap btnConfiguracion"));
            Assert.Contains("(HomePage)", Hacer("tap Cancelar", "type nombreUsuarioEntry vendedor", "type claveEntry 1234", "tap Entrar"));
        }

        [Fact]
        public void EntrarLlevaAlMenuRegistraElDispositivoYRecuerdaElUsuario()
        {
            string pantalla = Entrar("vendedor");

            Assert.Contains("(HomePage)", pantalla);
            Assert.Contains("Juan", pantalla);
            Assert.Contains("Furgoneta 1", pantalla);
            Assert.Contains(DateTime.Today.ToString("dd-MM-yyyy"), pantalla);
            // Each menu entry must appear as a label on the home page.
            foreach (var entrada in new[] { "Registrar venta", "Acciones", "Pedidos", "Visitas", "Gastos", "Pendientes", "Rutas", "Resumen diario", "Almacenes", "Materiales", "Organizar predefinidos" })
                Assert.Contains("Label: " + entrada, pantalla);
            // Logging in leaves exactly one notification registration for this device, with token
            // "push-" plus the device id.
            var registro = servidor.Datos.RegistrosNotificaciones.Single(r => r.IdDispositivo == telefono.DeviceId);
            Assert.Equal("push-" + telefono.DeviceId, registro.TokenAndroid);
            Assert.Contains("E1U1", registro.Etiquetas);

            // The next start fills the username field with the last user.
            Nuevo();
            Assert.Contains("Entry nombreUsuarioEntry: \"vendedor\"", telefono.Pantalla());
        }

        [Fact]
        public void ElLoginRechazaClaveMalaUsuarioBloqueadoYVersionAntigua()
        {
            // A wrong password and an empty one (typed as "") give the same message.
            Assert.Contains("Usuario o clave incorrecta.", Entrar("vendedor", "mala"));
            Assert.Contains("Usuario o clave incorrecta.", Hacer("answer Aceptar", "type claveEntry \"\"", "tap Entrar"));
            Assert.Contains("Usuario bloqueado.", Hacer("answer Aceptar", "type nombreUsuarioEntry bloqueado", "type claveEntry 1234", "tap Entrar"));
            // This user's app version is refused. Answering Si opens the download page in the
            // browser, while the app stays on the login page.
            Assert.Contains("Versión no válida", Hacer("answer Aceptar", "type nombreUsuarioEntry antiguo", "tap Entrar"));
            string pantalla = Hacer("answer Si");
            Assert.Contains("BROWSER: http://www.vendor.example/app.apk", pantalla);
            Assert.Contains("(LoginPage)", pantalla);
        }

        [Fact]
        public void UnAvisoDelServidorSeMuestraTrasEntrar()
        {
            string pantalla = Entrar("aviso");

            Assert.Contains("POPUP (PopUpInfoNotificacionesPage)", pantalla);
            Assert.Contains("Recuerde revisar la carga del vehiculo.", pantalla);
            Assert.DoesNotContain("POPUP", Hacer("tap Aceptar"));
        }

        [Fact]
        public void UnTokenQueElServidorYaNoAceptaVuelveAlLogin()
        {
            // Moves every server session's expiry a minute into the past, so the phone's current
            // token is no longer accepted.
            void Caducar()
            {
                foreach (var sesion in servidor.Datos.Sesiones.Values)
                    sesion.CaducaUtc = DateTime.UtcNow.AddMinutes(-1);
            }
            Entrar("vendedor");
            Caducar();
            // The first menu row makes a request with the expired token, and the app lands on the
            // login page.
            Assert.Contains("(LoginPage)", Hacer("menu", "row menuList 1"));

            // A page opened when the session has just ended goes back to the login, or says it has nothing to show.
            Hacer("type nombreUsuarioEntry vendedor", "type claveEntry 1234", "tap Entrar", "tap Gastos");
            Caducar();
            string pantalla = Hacer("tap Registrar gasto");
            Assert.Contains("(LoginPage)", pantalla);
            Assert.DoesNotContain("ERROR: ", pantalla);
            Hacer("type nombreUsuarioEntry vendedor", "type claveEntry 1234", "tap Entrar", "tap Rutas");
            Caducar();
            pantalla = Hacer("tap Mis rutas");
            // The routes page shows its empty-list message and no error.
            Assert.Contains("No hay rutas disponibles", pantalla);
            Assert.DoesNotContain("ERROR: ", pantalla);
        }

        [Fact]
        public void LaHuellaActivadaPermiteEntrarSinClave()
        {
            Entrar("vendedor");
            Hacer("menu", "row menuList 2", "tap btnHuella");
            Assert.Contains("Button btnHuella: [Desactivar]", Hacer("finger ok"));
            // The properties file the app writes under datos must not hold the password text.
            Assert.DoesNotContain(">1234<", File.ReadAllText(Path.Combine(datos, Xamarin.Forms.Platform.Android.Headless.PropertiesFileName)));
            // Logging out (menu row 3, confirmed) leaves a fingerprint button on the login page.
            Hacer("menu", "row menuList 3", "answer Si");

            // A failed reading shows an alert; a good one logs in without the password.
            Assert.Contains("Huella no reconocida", Hacer("tap btnFinger", "finger fail"));
            Assert.Contains("(HomePage)", Hacer("answer Ok", "tap btnFinger", "finger ok"));

            // Turning the option off removes the button from the login page.
            Assert.Contains("Button btnHuella: [Activar]", Hacer("menu", "row menuList 2", "tap btnHuella"));
            Assert.DoesNotContain("btnFinger", Hacer("menu", "row menuList 3", "answer Si"));
        }

        [Fact]
        public void SinLectorDeHuellaNoSePuedeActivar()
        {
            // CrossFingerprint.Current is static, so the reader is made available again in finally
            // for the tests that follow.
            var lector = (FingerprintImplementation)CrossFingerprint.Current;
            lector.Available = false;
            try
            {
                Entrar("vendedor");
                Assert.Contains("Button btnHuella: [Activar Huella] (disabled)", Hacer("menu", "row menuList 2"));
            }
            finally
            {
                lector.Available = true;
            }
        }

        [Fact]
        public void FueraDeSuPlazoElegirDiaYVehiculoCambiaElDiaDeTrabajo()
        {
            // This user logs in outside its workday, so a notice and then the warehouse picker
            // appear.
            string pantalla = Entrar("atrasado");
            Assert.Contains("POPUP (PopUpInfoPage)", pantalla);
            Assert.Contains("Selecciona el almacén", Hacer("tap Aceptar"));

            Assert.Contains("Comprueba el almacén", Hacer("answer OK", "pick PickerAlmacen Furgoneta 2", "tap Aceptar"));
            var usuario = servidor.Datos.UsuarioPorNombre("atrasado");
            // Confirming the choice stores today's date and warehouse 3 for the user on the
            // server.
            Assert.Equal(DateTime.Today, usuario.FechaTrabajo);
            Assert.Equal(3, usuario.IdAlmacen);

            // The home page then shows the new warehouse and today's date.
            pantalla = Hacer("answer OK", "menu", "row menuList 1");
            Assert.Contains("Furgoneta 2", pantalla);
            Assert.Contains(DateTime.Today.ToString("dd-MM-yyyy"), pantalla);
        }

        [Fact]
        public void CerrarSesionPideConfirmacion()
        {
            Entrar("vendedor");

            // Row 2 opens the configuration page. Row 3 asks before logging out, and answering No
            // stays on that page.
            Hacer("menu", "row menuList 2");
            Assert.Contains("(ConfiguracionPage)", Hacer("menu", "row menuList 3", "answer No"));
            Assert.Contains("(LoginPage)", Hacer("menu", "row menuList 1", "menu", "row menuList 3", "answer Si"));
        }

        [Fact]
        public void UnaNotificacionAbreElLoginConSuMensajeOEntraPorElDispositivo()
        {
            Entrar("vendedor");

            // The notification text is split at '|' into the title and message labels of the login
            // page.
            Nuevo(notificacion: "Nuevo pedido|Cliente Bar Pepe");
            string pantalla = telefono.Pantalla();
            Assert.Contains("Label tituloLabel: Nuevo pedido", pantalla);
            Assert.Contains("Label mensajeLabel: Cliente Bar Pepe", pantalla);

            // Starting with an action logs in through loginnotification, answered with 200, and
            // typing only the password then reaches the home page.
            Nuevo(action: "pedido");
            Assert.Contains(servidor.Datos.Peticiones, p => p.Ruta.EndsWith("/login/loginnotification", StringComparison.OrdinalIgnoreCase) && p.Estado == 200);
            Assert.Contains("(HomePage)", Hacer("type claveEntry 1234", "tap Entrar"));
        }
    }
}
