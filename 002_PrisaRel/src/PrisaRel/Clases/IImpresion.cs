using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrisaRel.ClienteVentaConsulta;
using PrisaRelFacturaSimplificada;
using TalsaRix.Clases;

namespace PrisaRel.Clases
{
    /// <summary>
    /// Builds the printed tickets and sends them to the IImpresora printer. Each call returns 0
    /// when the printer is not connected. Written by the printing issue.
    /// </summary>
    public class IImpresion
    {
        public Task<int> imprimirFacturaSimplificada(FacturaSimplificadaModel factura, ClienteVentaConsultaModel ventas, string nif, string razonSocial)
        {
            throw new NotImplementedException();
        }

        public Task<int> imprimirDevolucionCobrada(ClienteVentaConsultaModel ventas, string empleado, string total, bool cobrado, DateTime fechaTrabajo)
        {
            throw new NotImplementedException();
        }

        public Task<int> imprimirTicketCobrada(ClienteVentaConsultaModel ventas, string empleado, string total, bool cobrado, DateTime fechaTrabajo)
        {
            throw new NotImplementedException();
        }

        public Task<int> imprimirFactura(DateTime fecha, string nombre, string numFactura, string empleado, string importeTotal, DateTime fechaTrabajo)
        {
            throw new NotImplementedException();
        }

        public Task<int> ImprimirPredefinidoCliente(PredefinidosClientesCantidadesImpresion predefinido, string empleado)
        {
            throw new NotImplementedException();
        }

        public Task<int> ImprimirPredefinidoClientesTodos(List<PredefinidosClientesCantidadesImpresion> predefinidos, string empleado)
        {
            throw new NotImplementedException();
        }

        public Task<int> ImprimirPredefinidoProductosCantidades(List<PredefinidosProductosCantidadesImpresion> predefinidos, string empleado)
        {
            throw new NotImplementedException();
        }
    }
}
