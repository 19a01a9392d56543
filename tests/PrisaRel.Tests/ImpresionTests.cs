/*
 * Checks printing through the phone's Bluetooth layer. Choosing a printer from a scan stores its
 * name in secure storage. A sale delivery note printed with IImpresion carries the user's logo
 * until the delivery-note setting is switched. The bytes sent to the printer are read back through
 * telefono.Impreso, so the assertions compare lines of ticket text.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using PrisaRel.Clases;
using PrisaRel.ClienteVentaConsulta;
using PrisaRel.Phone;
using PrisaRelClientes;
using PrisaRelWAPPVentasTicket;
using Xamarin.Essentials;
using Xunit;

namespace PrisaRel.Tests
{
    public class ImpresionTests : PruebaTelefono
    {
        // GS v 0: a raster image of 8 x 1 dots, as the server sends the user's logo
        static readonly byte[] logo = { 0x1D, 0x76, 0x30, 0x00, 0x01, 0x00, 0x01, 0x00, 0xFF };

        public ImpresionTests(ServidorPrueba servidor) : base(servidor) { }

        [Fact]
        public void ElegirLaImpresoraGuardaSuNombre()
        {
            Entrar("vendedor");
            // Bluetooth is switched off before the first search so that it shows the disabled
            // message. It is switched on again before the second search.
            Hacer("menu", "row menuList 2", "tap Impresora", "bluetooth off");
            Assert.Contains("Bluetooth desactivado.", Hacer("tap Buscar"));

            Assert.Contains("1. Impresora-BT | " + BluetoothAdapter.AddressOf("Impresora-BT"), Hacer("answer OK", "bluetooth on", "tap Buscar"));
            Assert.Contains("Impresora seleccionada correctamente", Hacer("row DevicesList 1", "answer Conectar"));
            Assert.Equal("Impresora-BT", SecureStorage.GetAsync("Impresora").Result);
        }

        [Fact]
        public void ElAlbaranSeImprimeConLogoHastaQueLaConfiguracionLoQuita()
        {
            // The logo is set on the server's user record before login, so the session the phone
            // loads carries it.
            servidor.Datos.UsuarioPorNombre("vendedor").Logo = logo;
            Entrar("vendedor");
            SecureStorage.SetAsync("Impresora", "Impresora-BT").Wait();

            Assert.Equal(2, ImprimirAlbaran());
            string impreso = telefono.Impreso("Impresora-BT");
            // The ticket must start with the logo bytes in the form ComoTexto gives them, then the
            // ESC @ initialize command and the header line.
            Assert.StartsWith(Telefono.ComoTexto(logo) + "<1B>@Distribuciones Prisa S.L.\n", impreso);
            foreach (var parte in new[] { "ALBARAN DE VENTA\nAlbaran: T-7\nFecha: 05/03/2026 ", "Cliente: Bar Pepe\n",
                "Agua 1L\n" + Fila("  3 x 0,50", "1,50"), Fila("TOTAL", "1,50") + "COBRADO\nEmpleado: Juan\n" })
                Assert.Contains(parte, impreso);

            // "Conf. Albarán": the setting stays after a restart, read back from the phone's storage
            Hacer("menu", "row menuList 2", "tap btnConfAlbaran");
            // Nuevo drops the in-memory session, so the second print can leave out the logo only
            // if the setting was kept in the phone's storage. The company code step is skipped
            // because that value also stays on the device.
            Nuevo();
            Hacer("type nombreUsuarioEntry vendedor", "type claveEntry 1234", "tap Entrar");
            // The earlier ticket is cleared so the next assertion looks only at the second print.
            telefono.BorrarImpreso();
            Assert.Equal(2, ImprimirAlbaran());
            Assert.StartsWith("Distribuciones Prisa S.L.\n", telefono.Impreso("Impresora-BT"));
        }

        static int ImprimirAlbaran()
        {
            var ventas = new ClienteVentaConsultaModel
            {
                Ticket = "T-7",
                cliente = new ClientesModel { Nombre = "Bar Pepe" },
                clientesVentas = new List<WAPPVentasTicketModel> { new WAPPVentasTicketModel { ConceptoProducto = "Agua 1L", Cantidad = 3, PrecioCompraUnidad = 0.5, TotalLinea = 1.5 } }
            };
            return new IImpresion().imprimirTicketCobrada(ventas, "Juan", "1,50", true, new DateTime(2026, 3, 5)).Result;
        }

        /// <summary>
        /// Pads the left text so that left and right together fill 32 characters. For example, with
        /// right text 1,50 the left text TOTAL is padded to 28 characters, giving a 32-character
        /// line plus the newline.
        /// </summary>
        static string Fila(string izquierda, string derecha) => izquierda.PadRight(32 - derecha.Length) + derecha + "\n";
    }
}
