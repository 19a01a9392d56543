/*
 * Drives the phone's expense screen against the shared test server. It registers an expense
 * through the form, checks the stored record and the running total, then deletes the expense
 * again. It also checks the form's validation and deleting a record the server no longer has. The
 * constructor resets nothing, so each test undoes its own change to the server's expense list by
 * hand.
 */
using System;
using System.Linq;
using Xunit;

namespace PrisaRel.Tests
{
    public class GastosTests : PruebaTelefono
    {
        public GastosTests(ServidorPrueba servidor) : base(servidor) { }

        string AbrirGastos()
        {
            Entrar("vendedor");
            return Hacer("tap Gastos", "tap Registrar gasto");
        }

        [Fact]
        public void RegistrarUnGastoDeKilometrajeYBorrarlo()
        {
            string pantalla = AbrirGastos();
            // The seeded list holds one expense of 12.5, so the total starts at 12,5€. Adding 19
            // brings it to 31,5€, and deleting that expense brings it back to 12,5€.
            Assert.Contains("Label lblTotal: 12,5€", pantalla);
            Assert.Contains("Dietas | 12.5 | Menu del dia", pantalla);

            pantalla = Hacer("pick PickerGasto Kilometraje", "type entryCantidad 19", "type entryKilometros 100",
                "type entryObservaciones Visita Toledo", "tap Registrar gasto");
            Assert.Contains("Label lblTotal: 31,5€", pantalla);
            Assert.Contains("Kilometraje | 19 | Visita Toledo", pantalla);
            var gasto = servidor.Datos.Gastos.Single(g => g.Observaciones == "Visita Toledo");
            // One tuple checks the employee, type, price, kilometres and vehicle the server stored
            // for the form's input.
            Assert.Equal((101, 2, 19.0, 100, 2), (gasto.IdEmpleado, gasto.IdTipoGasto, gasto.Precio, gasto.Kilometros.Value, gasto.IdVehiculo.Value));
            Assert.Equal(DateTime.Today, gasto.Fecha);
            Assert.True(gasto.GastoEmpleado);

            Assert.Contains("¿Desea eliminar el gasto?", Hacer("row gastosListView 2"));
            Assert.Contains("Gasto eliminado correctamente", Hacer("answer Si"));
            Assert.Contains("Label lblTotal: 12,5€", Hacer("answer Ok"));
            Assert.DoesNotContain(servidor.Datos.Gastos, g => g.Id == gasto.Id);
        }

        [Fact]
        public void ElFormularioPideTipoPrecioYSoloParaKilometrajeKilometros()
        {
            AbrirGastos();
            Assert.Contains("Seleccione el tipo de gasto", Hacer("tap Registrar gasto"));
            // Each answer Ok closes the previous alert before the next input. A price of 0 and a
            // non-numeric price are both refused, and kilometres are asked for only once
            // Kilometraje is picked.
            Assert.Contains("Introduzca el precio", Hacer("answer Ok", "pick PickerGasto Kilometraje", "type entryCantidad 0", "tap Registrar gasto"));
            Assert.Contains("Introduzca los kilómetros", Hacer("answer Ok", "type entryCantidad 19", "tap Registrar gasto"));
            Assert.Contains("Introduzca el precio", Hacer("answer Ok", "pick PickerGasto Aparcamiento", "type entryCantidad abc", "tap Registrar gasto"));

            string pantalla = Hacer("answer Ok", "type entryCantidad 3", "tap Registrar gasto");
            Assert.DoesNotContain("ALERT", pantalla);
            var gasto = servidor.Datos.Gastos.Single(g => g.IdTipoGasto == 4);
            // The expense is removed at once so the shared list does not carry it into the other
            // tests of the class.
            servidor.Datos.Gastos.Remove(gasto);
            Assert.Null(gasto.Kilometros);
            Assert.Null(gasto.IdVehiculo);
        }

        [Fact]
        public void BorrarUnGastoQueYaNoEstaEnElServidorAvisa()
        {
            AbrirGastos();
            var gasto = servidor.Datos.Gastos.Single(g => g.Id == 1);
            servidor.Datos.Gastos.Remove(gasto);

            Assert.Contains("No hay gastos para ese identificador", Hacer("row gastosListView 1", "answer Si"));
            // Putting the record back at index 0 restores the seeded order for the other tests
            // sharing this server.
            servidor.Datos.Gastos.Insert(0, gasto);
        }
    }
}
