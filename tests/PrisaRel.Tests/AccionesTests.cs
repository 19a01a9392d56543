/*
 * Drives the phone through Hacer steps as the seeded users and checks each flow twice: in the
 * screen text Hacer returns and in the server's own data, read straight from servidor.Datos (the
 * Stocks rows and per-warehouse stock). Most stock checks compare with a value read before the
 * flow rather than with fixed totals. The one test that changes seeded data puts it back in a
 * finally block, so later tests see the seed again.
 */
using System.Linq;
using Xunit;

namespace PrisaRel.Tests
{
    /// <summary>Worker actions, goods receipt, transfers and transfers by lot.</summary>
    public class AccionesTests : PruebaTelefono
    {
        // Seeded warehouses: 1 Almacen Central, 2 Furgoneta 1, 3 Furgoneta 2, 4 Furgoneta 3.
        public AccionesTests(ServidorPrueba servidor) : base(servidor) { }

        /// <summary>
        /// Reads stock on the server side, bypassing the phone; a null lot is passed through
        /// unchanged for product-wide checks such as the van totals in the transfer test.
        /// </summary>
        int Existencias(int idAlmacen, int idProducto, string lote = null) => servidor.Datos.Existencias(idAlmacen, idProducto, lote);

        [Fact]
        public void CadaAccionAbreLaPaginaDeSuFlujoYSinAccionesSeAvisa()
        {
            Entrar("vendedor");
            string pantalla = Hacer("tap Acciones");
            Assert.Contains("1. S | Venta | Salida", pantalla);
            Assert.Contains("2. E | Entrada de mercancia | Entrada", pantalla);
            Assert.Contains("3. T | Traspaso entre furgonetas | Traspaso", pantalla);
            Assert.Contains("4. T | Carga de furgoneta por lotes | Traspaso", pantalla);

            Assert.Contains("(ClientesListViewPage)", Hacer("row expedientesListView 1"));
            Assert.Contains("(EntradaPage)", Hacer("back", "row expedientesListView 2"));
            Assert.Contains("(TraspasosPage)", Hacer("back", "row expedientesListView 3"));
            Assert.Contains("(TraspasosTrazabilidadPage)", Hacer("back", "row expedientesListView 4"));

            Nuevo();
            // After Nuevo the login fields are filled step by step instead of through Entrar; jefe
            // has no actions, so the list shows its empty message.
            Assert.Contains("No hay acciones para mostrar", Hacer("type nombreUsuarioEntry jefe", "type claveEntry 1234", "tap Entrar", "tap Acciones"));
        }

        [Fact]
        public void UnaEntradaMeteElLoteEnElAlmacenYSiLimpiaElFormularioNoVuelve()
        {
            int antes = Existencias(2, 3, "A2699");
            Entrar("vendedor");
            Hacer("tap Acciones", "row expedientesListView 2", "pick PickerProducto Agua mineral 1.5L", "type entryCantidad 12", "type entryPrecio 2",
                  "pick PickerProveedor Bebidas Levante S.A.", "type entryLote A2699", "pick PickerAlmacen Furgoneta 1", "tap Registrar entrada");
            Assert.Contains("Producto registrado correctamente", Hacer("answer Si"));

            var fila = servidor.Datos.Stocks.Last();
            // TotalLinea 24 is cantidad 12 times precio 2; the tuple also pins flow 1, action 1,
            // product 3 and warehouse 2 (Furgoneta 1).
            Assert.Equal((1, 1, 3, (int?)2, 2, 24m), (fila.IdFlujo, fila.IdAccion, fila.IdProducto, fila.IdAlmacen, fila.IdProveedor, fila.TotalLinea));
            Assert.Equal(antes + 12, Existencias(2, 3, "A2699"));
            // The second Si answers the follow-up question and clears the form: the lot is emptied
            // and the warehouse picker loses its selection, while the other fields are not checked
            // here.
            string pantalla = Hacer("answer Si");
            Assert.Contains("Entry entryLote: \"\"", pantalla);
            Assert.Contains("Picker PickerAlmacen [Selección del almacén]: {Almacen Central | Furgoneta 1 | Furgoneta 2 | Furgoneta 3} selected: (none)", pantalla);

            Hacer("pick PickerProducto Cerveza 33cl", "type entryCantidad 6", "type entryPrecio 1", "pick PickerProveedor 2", "type entryLote C2699",
                  "pick PickerAlmacen Almacen Central", "tap Registrar entrada", "answer Si");
            Assert.Contains("(AccionesListViewPage)", Hacer("answer No"));
            // An absolute 6 here, unlike the relative check above, assumes lot C2699 held no stock
            // in Almacen Central before.
            Assert.Equal(6, Existencias(1, 5, "C2699"));
        }

        [Fact]
        public void LaEntradaPideCadaDatoQueFalta()
        {
            Entrar("vendedor");
            int filas = servidor.Datos.Stocks.Count;
            Hacer("tap Acciones", "row expedientesListView 2");
            // Each step fills one more field, and the tap after it must name the next missing one,
            // so the array's order is the order in which the page validates: product, price,
            // quantity, supplier, lot, warehouse. A negative or non-numeric price is still
            // reported as missing; the quantity 1,5 passes until a warehouse is chosen and only
            // then is rejected.
            var pasos = new (string Paso, string Mensaje)[]
            {
                ("screen", "Seleccione el producto"),
                ("pick PickerProducto 1", "Introduzca el precio"),
                ("type entryPrecio -1", "Introduzca el precio"),
                ("type entryPrecio abc", "Introduzca el precio"),
                ("type entryPrecio 3", "Introduzca la cantidad"),
                ("type entryCantidad 4", "Seleccione el proeedor"),
                ("pick PickerProveedor 1", "Introduzca el lote"),
                ("type entryLote L1", "Seleccione el almacen"),
                ("type entryCantidad 1,5", "Seleccione el almacen"),
                ("pick PickerAlmacen 1", "Introduzca la cantidad"),
            };
            foreach (var (paso, mensaje) in pasos)
            {
                Hacer(paso);
                Assert.Contains("ALERT \"ERROR\": " + mensaje + " [Ok]", Hacer("tap Registrar entrada"));
                Hacer("answer Ok");
            }
            Assert.Equal(filas, servidor.Datos.Stocks.Count);
        }

        [Fact]
        public void UnTraspasoMueveElStockYSoloSeDeshaceMientrasNadaSeHaUsado()
        {
            int furgoneta1 = Existencias(2, 3), furgoneta2 = Existencias(3, 3), furgoneta3 = Existencias(4, 3);
            Entrar("vendedor");
            // A position is set first because transfers need the device location, as the rejection
            // test shows by clearing it.
            Hacer("gps 40,4 -3,7", "tap Acciones", "row expedientesListView 3", "type BoxBuscar Vasos");
            Assert.Contains("ListView productosListView: 6 rows", Hacer("type BoxBuscar \"\"")); // an emptied search shows every product again
            Hacer("pick PickerAlmacenOrigen Furgoneta 1", "pick PickerAlmacenDestino Furgoneta 2", "type entryCantidad 5", "row productosListView Agua mineral 1.5L");
            // Both trailing columns start at 5; the last one is how many of the received units are
            // still unused, as the 5 | 3 further down shows.
            Assert.Contains("Traspaso entre furgonetas | Agua mineral 1.5L | Furgoneta 2 | 5 | 5", Hacer("answer Si"));
            Assert.Equal((furgoneta1 - 5, furgoneta2 + 5), (Existencias(2, 3), Existencias(3, 3)));

            // Furgoneta 2 gives away all but 3 of its water, so 2 of the 5 received are used.
            Hacer("pick PickerAlmacenOrigen Furgoneta 2", "pick PickerAlmacenDestino Furgoneta 3", "type entryCantidad " + (furgoneta2 + 2), "row productosListView Agua mineral 1.5L");
            // Worked trace: Furgoneta 2 held furgoneta2 + 5, gives away furgoneta2 + 2 and keeps
            // 3, so its incoming transfer of 5 now shows 3 unused.
            Assert.Contains("Agua mineral 1.5L | Furgoneta 2 | 5 | 3", Hacer("answer Si"));

            string pantalla = Hacer("row traspasosListView Agua mineral 1.5L | Furgoneta 2 | 5 | 3", "answer Si");
            Assert.Contains("No se puede eliminar el traspaso. / Hay productos usados.", pantalla);
            // The outgoing transfer to Furgoneta 3 had nothing used after it, so its deletion goes
            // through.
            Hacer("answer Ok", "row traspasosListView Agua mineral 1.5L | Furgoneta 3 | " + (furgoneta2 + 2), "answer Si");
            Assert.Contains("Traspaso eliminado correctamente", Hacer("answer Si"));
            // Deleting it undoes only that move: Furgoneta 2 is back to furgoneta2 + 5 and
            // Furgoneta 3 to its starting stock, while the first transfer stays.
            Assert.Equal((furgoneta1 - 5, furgoneta2 + 5, furgoneta3), (Existencias(2, 3), Existencias(3, 3), Existencias(4, 3)));
        }

        [Fact]
        public void UnTraspasoSeRechazaEntreElMismoAlmacenSinStockOSinUbicacion()
        {
            int filas = servidor.Datos.Stocks.Count;
            Entrar("vendedor");
            Hacer("gps 40,4 -3,7", "tap Acciones", "row expedientesListView 3", "pick PickerAlmacenOrigen Furgoneta 1", "pick PickerAlmacenDestino Furgoneta 1");
            Assert.Contains("Los almacenes origen y destino son los mismos", Hacer("row productosListView 1"));

            Hacer("answer Ok", "pick PickerAlmacenDestino Furgoneta 2", "row productosListView Vasos de plastico 50u");
            Assert.Contains("No hay stock disponible en ese almacén", Hacer("answer Si"));

            Xamarin.Essentials.Geolocation.Position = null;
            Assert.Contains("No hay acceso a la ubicación del dispositivo", Hacer("answer OK", "row productosListView 1"));
            Assert.Equal(filas, servidor.Datos.Stocks.Count);
        }

        [Fact]
        public void UnTraspasoPorLotesLlevaElLoteElegido()
        {
            int central = Existencias(1, 2, "L2601"), furgoneta3 = Existencias(4, 2, "L2601");
            Entrar("vendedor");
            Hacer("gps 40,4 -3,7", "tap Acciones", "row expedientesListView 4", "pick PickerProducto HIELO PICADO 5KG", "pick PickerAlmacenDestino Furgoneta 3");
            // With action 5's transfer type at its seeded 2 no origin is picked, yet the lot
            // search lists L2601 with all of Almacen Central's stock of it; the product was picked
            // by an upper-case name that differs from the list text.
            Assert.Contains("Hielo picado 5kg | L2601 | " + central, Hacer("tap btnFinger"));

            string pantalla = Hacer("type entryCantidad 8", "row productosListView 1");
            Assert.Contains("Carga de furgoneta por lotes | Hielo picado 5kg | Furgoneta 3 | 8 | 8", pantalla);
            Assert.Equal((central - 8, furgoneta3 + 8), (Existencias(1, 2, "L2601"), Existencias(4, 2, "L2601")));
        }

        [Fact]
        public void BuscarLotesSinAlmacenDeOrigenLoPide()
        {
            // The test changes action 5's transfer type on the server's data, so the finally block
            // must put back 2, or later tests would meet the three-origin case.
            var carga = servidor.Datos.Acciones.Single(a => a.IdAccion == 5);
            carga.IdTipoOperacionTraspaso = 4; // from the vans: three origins, none chosen
            try
            {
                Entrar("vendedor");
                Hacer("tap Acciones", "row expedientesListView 4", "pick PickerProducto HIELO PICADO 5KG");
                Assert.Contains("ALERT \"ERROR\": Selecciona el almacen de origen", Hacer("tap btnFinger"));
                Assert.Contains("ListView productosListView: 1 row", Hacer("answer Ok", "pick PickerAlmacenOrigen Furgoneta 1", "tap btnFinger"));
            }
            finally
            {
                carga.IdTipoOperacionTraspaso = 2;
            }
        }
    }
}
