/*
 * Covers the material screens: registering an item with or without writing an NFC tag, and
 * filtering the material list. It also covers what a tag read on the home page does for an item
 * placed at a client, a free item, an empty or unknown tag, and NFC switched off. Tests add their
 * own items to the shared server through Material. The phone is driven by commands such as gps and
 * nfc, which supply a location fix and present a tag. Server counts of visits and materials are
 * read before an action, so the assertions check only the change that action causes.
 */
using System;
using System.Linq;
using Plugin.NFC;
using Server;
using Xunit;

namespace PrisaRel.Tests
{
    public class MaterialesTests : PruebaTelefono
    {
        public MaterialesTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>A freezer of this test on the server, its tag holding <paramref name="idNFC"/>, placed at a client or free.</summary>
        Material Material(string idNFC, int? idCliente)
        {
            var datos = servidor.Datos;
            // Taking the server's lock keeps the max-plus-one id and the add together, against the
            // server's own access to the same list.
            lock (datos.Bloqueo)
            {
                // The new id is one above the largest existing one, for example 7 when the highest
                // is 6. The serial number is built from the tag text, so each test's item can be
                // told apart.
                var material = new Material { Id = datos.Materiales.Max(m => m.Id) + 1, IdTipoMaterial = 1, NSerie = "CG-" + idNFC, IdEstadoMaterial = 1, IdNFC = idNFC };
                datos.Materiales.Add(material);
                // With a client id, the item is placed through the server's own Asignar and
                // recorded as delivered by employee 101. With null, it stays free.
                if (idCliente != null) datos.Asignar(material, new ClienteMaterial { IdCliente = idCliente.Value, IdEmpleadoEntrega = 101 });
                return material;
            }
        }

        [Fact]
        public void RegistrarConChipEscribeElTagYElServidorGuardaSuIdNFC()
        {
            Entrar("vendedor");
            // The toggle switches the form to the tag-writing path checked below. The client is
            // found by typing part of its name in the search bar and then picking it from the
            // filtered picker.
            Hacer("tap Materiales", "tap Registrar material", "toggle", "pick PickerMaterial Congelador", "type entryNSerie CG-5001",
                "pick PickerProveedor Hielos del Norte S.L.", "date EntryFecha 15/03/2025", "type entryPrecio 350",
                "type remolqueSBar Hotel", "pick PickerCliente Hotel Sol");

            Assert.Contains("Pulse OK y acerque el", Hacer("tap Regitrar material"));
            // After OK, the nfc command presents the tag named congelador-nuevo, which the app
            // writes before reporting the server's answer.
            Assert.Contains("Material registrado correctamente en el servidor", Hacer("answer OK", "nfc congelador-nuevo"));
            var material = servidor.Datos.Materiales.Single(m => m.NSerie == "CG-5001");
            // The id written to the tag is fourteen digits, a dash, 101, a dash and 1. This is the
            // same shape as the ids the other tests pass to Material.
            Assert.Matches(@"^\d{14}-101-1$", material.IdNFC);
            Assert.Equal((1, (int?)1, 350.0, (DateTime?)new DateTime(2025, 3, 15), (int?)101), (material.IdTipoMaterial, material.IdProveedor, material.Precio, material.FechaCompra, material.IdEmpleadoAlta));
            // The client picked by name is stored as an assignment row on the server, with id 4.
            Assert.Equal(4, servidor.Datos.AsignacionDe(material.Id).IdCliente);

            // The tag now holds the material's id: read on the home page, it opens that material.
            Hacer("answer OK", "answer OK", "back", "back", "gps 40.4168 -3.7038", "nfc congelador-nuevo");
            string pantalla = Hacer("answer Ok");
            Assert.Contains("Label lblDatosIdNFC: " + material.IdNFC, pantalla);
            Assert.Contains("Label lblDatosCliente: Hotel Sol", pantalla);
        }

        [Fact]
        public void RegistrarSinChipPideTipoSerieYConfirmacionYMuestraElRechazoDelServidor()
        {
            Entrar("vendedor");
            Hacer("tap Materiales", "tap Registrar material");

            Assert.Contains("Seleccione el tipo de material", Hacer("tap Regitrar material"));
            Assert.Contains("Introduzca el número de serie", Hacer("answer Ok", "pick PickerMaterial Botellero", "tap Regitrar material"));
            // A search that finds nobody empties the client picker, so the earlier pick is gone.
            Hacer("answer Ok", "type entryNSerie BT-2001", "type remolqueSBar Hotel", "pick PickerCliente Hotel Sol", "type remolqueSBar Nadie");
            // With no client picked, the app asks for confirmation. Answering No must leave the
            // server's material count unchanged.
            Assert.Contains("El material no tiene cliente asignado", Hacer("answer Ok", "tap Regitrar material"));
            int materiales = servidor.Datos.Materiales.Count;
            Hacer("answer No");
            Assert.Equal(materiales, servidor.Datos.Materiales.Count);

            // Answering Si sends serial BT-2001, which the server rejects as a duplicate of an
            // existing item of that type. The app shows the server's text.
            Assert.Contains("Ya existe un material de ese tipo con el número de serie BT-2001", Hacer("tap Regitrar material", "answer Si"));
            string pantalla = Hacer("answer OK", "type entryNSerie BT-2002", "pick PickerProveedor Hielos del Norte S.L.", "tap Regitrar material", "answer Si");
            Assert.Contains("Material registrado correctamente en el servidor", pantalla);
            Assert.Contains("(HomePage)", pantalla);
            var material = servidor.Datos.Materiales.Single(m => m.NSerie == "BT-2002");
            Assert.Equal(2, material.IdTipoMaterial);
            // Without a client or a purchase date, the server stores the item as free, with no
            // assignment row.
            Assert.True(material.IdProveedor == 1 && material.FechaCompra == null && material.IdClienteActual == null);
            Assert.Null(servidor.Datos.AsignacionDe(material.Id));

            // The registration rebuilt the menu: a tag read now is handled by the new home page only.
            Material("20250604120000-101-1", 1);
            int visitas = servidor.Datos.Visitas.Count;
            Hacer("answer OK", "gps 40.4168 -3.7038", "nfc 20250604120000-101-1");
            Assert.Equal(visitas + 1, servidor.Datos.Visitas.Count);
        }

        [Fact]
        public void ConsultarMaterialesFiltraLosLibresYPorTipo()
        {
            // The extra freezer at client 5 gives the list an occupied item that the free-only
            // filter must hide.
            Material("20250603120000-101-1", 5);
            Entrar("vendedor");
            // The expected counts come from the server's own mapping of each item to the app's
            // model, so they follow whatever the seed holds.
            var materiales = servidor.Datos.Materiales.Select(servidor.Datos.MaterialParaApp).ToList();

            string pantalla = Hacer("tap Materiales", "tap Consultar material");
            Assert.Contains("expedientesListView: " + materiales.Count + " rows", pantalla);
            Assert.Contains("O | Congelador | Gasolinera Norte | CG-20250603120000-101-1", pantalla);

            // Ticking the box keeps only free items, and the type picker narrows further.
            // Unticking it with a new type then shows every item of that type, occupied or not.
            pantalla = Hacer("toggle checkBoxMaterial");
            // Matching on the word row fits both 1 row and several rows, since the filtered count
            // is not fixed by the test.
            Assert.Contains("expedientesListView: " + materiales.Count(m => !m.Ocupado) + " row", pantalla);
            Assert.DoesNotContain("Gasolinera Norte", pantalla);

            pantalla = Hacer("pick PickerMaterial Expositor");
            Assert.Contains("expedientesListView: " + materiales.Count(m => !m.Ocupado && m.TipoMaterial == "Expositor") + " row", pantalla);
            Assert.Contains("L | Expositor | EX-3001", pantalla);

            pantalla = Hacer("toggle checkBoxMaterial", "pick PickerMaterial Congelador");
            Assert.Contains("expedientesListView: " + materiales.Count(m => m.TipoMaterial == "Congelador") + " row", pantalla);
            Assert.Contains("Gasolinera Norte", pantalla);
        }

        [Fact]
        public void LeerElTagDeUnMaterialEnUnClienteRegistraLaVisitaYPermiteRetirarlo()
        {
            var material = Material("20250601120000-101-1", 3);
            Entrar("vendedor");
            int visitas = servidor.Datos.Visitas.Count;

            // A text record starts with its language code; the app reads from the first digit.
            Assert.Contains("Se ha registrado la visita correctamente", Hacer("gps 40.4168 -3.7038", "nfc es20250601120000-101-1"));
            var visita = servidor.Datos.Visitas.Last();
            // The gps value 40.4168 is stored as the text 40,4168 with a comma separator. The
            // visit is flagged as coming from a tag read.
            Assert.Equal((visitas + 1, 3, 101, true, "40,4168"), (servidor.Datos.Visitas.Count, visita.IdCliente, visita.IdEmpleado, visita.isNFC, visita.Latitud));
            string pantalla = Hacer("answer Ok");
            Assert.Contains("Label lblDatosCliente: Ultramarinos Rosa", pantalla);
            // An item at a client offers a sale and a retirement but no assignment.
            Assert.Contains("Button btnRegistrarVenta", pantalla);
            Assert.DoesNotContain("btnAsignar", pantalla);

            pantalla = Hacer("tap Retirar material");
            Assert.Contains("Material retirado correctamente", pantalla);
            Assert.Contains("(HomePage)", pantalla);
            // Retiring keeps the assignment row and closes it with today's date and the employee,
            // and it clears the item's current client.
            var fila = servidor.Datos.ClientesMateriales.Single(a => a.IdMaterial == material.Id);
            Assert.Equal(((DateTime?)DateTime.Today, (int?)101), (fila.FechaRetiro, fila.IdEmpleadoRetira));
            Assert.Null(material.IdClienteActual);
        }

        [Fact]
        public void LeerElTagDeUnMaterialLibreLoAsignaAlClienteElegido()
        {
            var material = Material("20250602120000-101-1", null);
            Entrar("vendedor");
            int visitas = servidor.Datos.Visitas.Count;

            string pantalla = Hacer("gps 40.4168 -3.7038", "nfc 20250602120000-101-1");
            // A free item records no visit, offers assignment and no retirement. Pressing the
            // tag-client button before choosing a client is refused.
            Assert.DoesNotContain("visita", pantalla);
            Assert.DoesNotContain("btnRetirarMaterial", pantalla);
            Assert.Contains("Seleccione un cliente válido", Hacer("tap btnAsignar", "tap btnNFCCliente"));

            // Typing in the search bar fills the client picker with matches, which must happen
            // before the pick.
            pantalla = Hacer("answer OK", "type remolqueSBar Cafeteria", "pick PickerCliente Cafeteria Luna", "tap btnNFCCliente");
            Assert.Contains("Material asignado correctamente", pantalla);
            var fila = servidor.Datos.AsignacionDe(material.Id);
            Assert.Equal((2, 101, (int?)2), (fila.IdCliente, fila.IdEmpleadoEntrega, material.IdClienteActual));
            Assert.Equal(visitas, servidor.Datos.Visitas.Count);
        }

        [Fact]
        public void UnTagVacioODesconocidoYUnNFCApagadoSeAvisan()
        {
            Entrar("vendedor");

            // The nfc command with two quotes presents an empty tag, and 424242 matches no item on
            // the server.
            Assert.Contains("Tag vacio", Hacer("gps 40.4168 -3.7038", "nfc \"\""));
            Assert.Contains("No hay materiales para esa busqueda", Hacer("answer Cancelar", "nfc 424242"));
            Assert.Contains("(HomePage)", Hacer("answer Ok"));

            // The cast reaches the NFC implementation the tests control, so NFC can be switched
            // off and marked unavailable before the next screen refresh.
            var nfc = (NFCImplementation)CrossNFC.Current;
            nfc.IsEnabled = false;
            nfc.IsAvailable = false;
            Assert.Contains("NFC ha sido desactivado", Hacer("screen"));
            // Leaving the materials page and coming back shows the unavailable message first and
            // the disabled one after it.
            Assert.Contains("NFC no está disponible", Hacer("answer Cancelar", "tap Materiales", "back"));
            Assert.Contains("NFC está desactivado.", Hacer("answer Cancelar"));
        }
    }
}
