using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using PrisaRel.ClienteVentaConsulta;
using PrisaRelFacturaSimplificada;
using TalsaRix.Clases;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrisaRel.Clases
{
    /// <summary>
    /// Builds the printed tickets as plain text of 32 columns and sends them to the IImpresora
    /// printer whose name is in SecureStorage "Impresora", with the user's logo. Each call returns
    /// what the printer returns: 0 when it is not connected, 1 when sending failed, 2 when printed.
    /// </summary>
    public class IImpresion
    {
        const int ancho = 32;
        static readonly string separador = new string('-', ancho) + "\n";

        public Task<int> imprimirFacturaSimplificada(FacturaSimplificadaModel factura, ClienteVentaConsultaModel ventas, string nif, string razonSocial)
        {
            var f = factura.factura;
            StringBuilder texto = cabecera();
            texto.Append(razonSocial + "\nNIF: " + nif + "\n" + separador);
            texto.Append("FACTURA SIMPLIFICADA\nNum.: " + f.NumFactura + "\nFecha: " + (f.FechaFactura ?? DateTime.Now).ToString("dd/MM/yyyy") + "\n");
            texto.Append("Cliente: " + f.Nombre + "\n");
            if (!String.IsNullOrEmpty(f.NIF))
            {
                texto.Append("NIF: " + f.NIF + "\n");
            }
            texto.Append("Albaran: " + ventas.Ticket + "\n" + separador);
            foreach (var l in factura.facturaDesglose)
            {
                linea(texto, l.ConceptoProducto ?? l.Nombre, l.Cantidad, l.Precio.ToString("0.00"), (l.TotalLinea ?? 0).ToString("0.00"));
            }
            texto.Append(separador);
            // una línea por tipo de IVA (sobre la base, a la derecha la cuota) y el recargo de equivalencia si lo hay
            foreach (var iva in factura.facturaDesgloseIva)
            {
                texto.Append(columnas("IVA " + iva.Tipo + "% s/ " + (iva.TotalBaseImponible ?? 0).ToString("0.00"), (iva.TotalIva ?? 0).ToString("0.00")));
                if ((iva.RecargoEquivalencia ?? 0) != 0)
                {
                    texto.Append(columnas("Rec. equiv. " + iva.TipoRecargo + "%", ((decimal)iva.RecargoEquivalencia).ToString("0.00")));
                }
            }
            texto.Append(columnas("TOTAL", (f.TotalLinea ?? 0).ToString("0.00")));
            texto.Append("Empleado: " + LoginPage.usuario.Nombre + "\n");
            return imprimir(texto.ToString());
        }

        public Task<int> imprimirDevolucionCobrada(ClienteVentaConsultaModel ventas, string empleado, string total, bool cobrado, DateTime fechaTrabajo)
        {
            return imprimirAlbaran("ALBARAN DE DEVOLUCION", ventas, empleado, total, cobrado, fechaTrabajo);
        }

        public Task<int> imprimirTicketCobrada(ClienteVentaConsultaModel ventas, string empleado, string total, bool cobrado, DateTime fechaTrabajo)
        {
            return imprimirAlbaran("ALBARAN DE VENTA", ventas, empleado, total, cobrado, fechaTrabajo);
        }

        /// <summary>
        /// The receipt of a collected invoice: importeTotal is printed as the caller gives it.
        /// </summary>
        public Task<int> imprimirFactura(DateTime fecha, string nombre, string numFactura, string empleado, string importeTotal, DateTime fechaTrabajo)
        {
            StringBuilder texto = cabecera();
            texto.Append("JUSTIFICANTE DE COBRO\nFactura: " + numFactura + "\nFecha factura: " + fecha.ToString("dd/MM/yyyy") + "\n");
            texto.Append("Cliente: " + nombre + "\n" + separador);
            texto.Append(columnas("TOTAL COBRADO", importeTotal));
            texto.Append("Fecha cobro: " + fechaTrabajo.ToString("dd/MM/yyyy") + "\nEmpleado: " + empleado + "\n");
            return imprimir(texto.ToString());
        }

        public Task<int> ImprimirPredefinidoCliente(PredefinidosClientesCantidadesImpresion predefinido, string empleado)
        {
            return ImprimirPredefinidoClientesTodos(new List<PredefinidosClientesCantidadesImpresion> { predefinido }, empleado);
        }

        /// <summary>
        /// Every client of the list, one block each, in a single ticket headed by the type of the first.
        /// </summary>
        public Task<int> ImprimirPredefinidoClientesTodos(List<PredefinidosClientesCantidadesImpresion> predefinidos, string empleado)
        {
            StringBuilder texto = cabeceraPredefinidos(predefinidos[0].tipo, empleado);
            foreach (var p in predefinidos)
            {
                texto.Append("Cliente: " + p.cliente + "\n");
                foreach (var producto in p.productosClientes)
                {
                    texto.Append(columnas(producto.producto, producto.cantidad.ToString()));
                }
                texto.Append(separador);
            }
            return imprimir(texto.ToString());
        }

        public Task<int> ImprimirPredefinidoProductosCantidades(List<PredefinidosProductosCantidadesImpresion> predefinidos, string empleado)
        {
            StringBuilder texto = cabeceraPredefinidos(predefinidos[0].tipo, empleado);
            foreach (var p in predefinidos)
            {
                foreach (var producto in p.productos)
                {
                    texto.Append(columnas(producto.producto, producto.cantidad.ToString()));
                }
            }
            return imprimir(texto.ToString());
        }

        /// <summary>
        /// A delivery note of the collected-notes page: the time is printed when the user's
        /// ImpresionHoraAlbaran is set, the company NIF when ImpresionNIFAlbaran is.
        /// </summary>
        Task<int> imprimirAlbaran(string titulo, ClienteVentaConsultaModel ventas, string empleado, string total, bool cobrado, DateTime fechaTrabajo)
        {
            StringBuilder texto = cabecera();
            if (LoginPage.usuario.ImpresionNIFAlbaran == true)
            {
                texto.Append("NIF: " + LoginPage.nif + "\n");
            }
            texto.Append(titulo + "\nAlbaran: " + ventas.Ticket + "\nFecha: " + fechaTrabajo.ToString("dd/MM/yyyy"));
            texto.Append((LoginPage.usuario.ImpresionHoraAlbaran == true ? " " + DateTime.Now.ToString("HH:mm") : "") + "\n");
            texto.Append("Cliente: " + ventas.cliente.Nombre + "\n" + separador);
            foreach (var v in ventas.clientesVentas)
            {
                // la página de pendientes deja el nombre del producto en ConceptoProducto
                linea(texto, v.ConceptoProducto ?? v.Producto, v.Cantidad, v.PrecioCompraUnidad.ToString("0.00"), v.TotalLinea.ToString("0.00"));
            }
            texto.Append(separador + columnas("TOTAL", total));
            texto.Append((cobrado ? "COBRADO" : "PENDIENTE DE COBRO") + "\nEmpleado: " + empleado + "\n");
            return imprimir(texto.ToString());
        }

        /// <summary>
        /// The user's header lines (Linea1..4) that are marked visible, then a separator.
        /// </summary>
        StringBuilder cabecera()
        {
            var u = LoginPage.usuario;
            StringBuilder texto = new StringBuilder();
            foreach (var l in new[] { u.Visible1 ? u.Linea1 : null, u.Visible2 ? u.Linea2 : null, u.Visible3 ? u.Linea3 : null, u.Visible4 ? u.Linea4 : null })
            {
                if (!String.IsNullOrEmpty(l))
                {
                    texto.Append(l + "\n");
                }
            }
            return texto.Append(separador);
        }

        StringBuilder cabeceraPredefinidos(string tipo, string empleado)
        {
            return new StringBuilder("PREDEFINIDOS " + tipo + "\nFecha: " + DateTime.Now.ToString("dd/MM/yyyy") + "\nEmpleado: " + empleado + "\n" + separador);
        }

        /// <summary>
        /// A sold line: the product on one line, then quantity x price and the line total.
        /// </summary>
        static void linea(StringBuilder texto, string producto, int cantidad, string precio, string total)
        {
            texto.Append(producto + "\n" + columnas("  " + cantidad + " x " + precio, total));
        }

        /// <summary>
        /// The left text and the right text at the end of a line of 32 columns.
        /// </summary>
        static string columnas(string izquierda, string derecha)
        {
            return izquierda.PadRight(ancho - derecha.Length - 1) + " " + derecha + "\n";
        }

        /// <summary>
        /// Sends the text to the chosen printer with the user's logo (Impresora leaves the logo out
        /// when Properties["LogoImpresora"] is "SI"). The callers wait with .Result on the UI
        /// thread, so nothing here resumes on it.
        /// </summary>
        async Task<int> imprimir(string texto)
        {
            string impresora = await SecureStorage.GetAsync("Impresora").ConfigureAwait(false);
            return DependencyService.Get<IImpresora>().PrintText(texto, impresora, LoginPage.usuario.Logo);
        }
    }
}
