/*
 * Wraps the sales, return and ticket calls against the Stocks endpoints. Most methods hit the same
 * Stocks URL and differ only in HTTP verb and query parameters, so the server tells a ticket
 * lookup from a traceability lookup or a delete by which parameters arrive. Every method builds a
 * fresh HttpClient with the Bearer token, blocks on the task's Result and returns the server's
 * response as is. Any exception, timeouts included, is replaced by a new 409 Conflict response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using PrisaRel.Clases;
using PrisaRelStock;
using TalsaRix.Clases;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionClientesVentasTicket
    {
        /// <summary>
        /// Looks up the sales lines of one ticket for one client. The 10-second timeout makes a
        /// stalled server surface as a 409 after ten seconds instead of after HttpClient's default
        /// 100.
        /// </summary>
        public static HttpResponseMessage getListaClientesVentasTicket(string Ticket, int idCliente, string token)
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrl2Parameter(Conexion.Url.ClientesVentasList, "Ticket", Ticket, "IdCliente", idCliente.ToString());

                // Result blocks the calling thread. A timeout throws here, and the catch turns it
                // into 409.
                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
        /// <summary>
        /// Same endpoint with only IdCliente, no Ticket parameter and the default timeout, so any
        /// selection beyond the client is left to the server.
        /// </summary>
        public static HttpResponseMessage getListaClientesVentas10Ticket( int idCliente, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesVentasList, "IdCliente", idCliente.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Mirrors getListaClientesVentasTicket against the devoluciones path, with the same Ticket
        /// and IdCliente parameters and the same 10-second timeout.
        /// </summary>
        public static HttpResponseMessage getListaClientesDevolucionTicket(string Ticket, int idCliente, string token)
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrl2Parameter(Conexion.Url.ClientesDevolucionList, "Ticket", Ticket, "IdCliente", idCliente.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Queries Stocks by warehouse and product using lowercase idalmacen and idproducto
        /// parameters. That parameter set is the only thing separating this from a sales lookup on
        /// the same URL.
        /// </summary>
        public static HttpResponseMessage getListaProductosTrazabilidad(
            int idAlmacen,
            int idProducto,
            string token)
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrl2Parameter(Conexion.Url.ClientesVentasList, "idalmacen", idAlmacen.ToString(), "idproducto", idProducto.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Creates a stock record by POSTing the model as JSON to the Stocks endpoint.
        /// Serialization uses Newtonsoft defaults, so nulls are written out, and the body carries a
        /// Content-Disposition: attachment header.
        /// </summary>
        public static HttpResponseMessage insertaStock(StockModel stock, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string url = Conexion.Url.ClientesVentasList;
                var content = new StringContent(
                    JsonConvert.SerializeObject(stock),
                    Encoding.UTF8, "application/json"
                    );
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");

                //Realizamos la llamada ala Api  
                HttpResponseMessage HttpResponse = client.PostAsync(url, content).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Same POST pattern as insertaStock, but to FacturaSimplificada with an FSDatosModel body.
        /// The response is returned without its content being read.
        /// </summary>
        public static HttpResponseMessage generaFacturaSimplificada(FSDatosModel datos, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string url = Conexion.Url.FacturaSimplificada;
                var content = new StringContent(
                    JsonConvert.SerializeObject(datos),
                    Encoding.UTF8, "application/json"
                    );
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");

                //Realizamos la llamada ala Api  
                HttpResponseMessage HttpResponse = client.PostAsync(url, content).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
        /// <summary>
        /// Deletes one row by numeric id with a DELETE to the Stocks URL. For example, Id 42 gives
        /// ".../Stocks?id=42".
        /// </summary>
        public static HttpResponseMessage deleteVenta(int Id, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesVentasList, "id", Id.ToString());

                var HttpResponse = client.DeleteAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Deletes by ticket string instead, through the borrarTicket path. The ticket is set
        /// through AddUrlParameter like any other value.
        /// </summary>
        public static HttpResponseMessage deleteTicket(string Ticket, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesVentasBorrarTicket, "Ticket", Ticket);

                var HttpResponse = client.DeleteAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Lists sales for one employee on one day. fecha is formatted month-day-year with hyphens,
        /// and tipo is sent as its decimal integer.
        /// </summary>
        public static HttpResponseMessage getListaVentasConsultaTicket(DateTime fecha, int idEmpleado, int tipo, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrl3Parameter(Conexion.Url.ClientesVentasList, "fecha", fecha.ToString("MM-dd-yyyy"), "idEmpleado", idEmpleado.ToString(), "tipo", tipo.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Requests a ticket from generarTicket with a plain GET and no parameters, under the
        /// 10-second timeout. The caller reads whatever the body carries.
        /// </summary>
        public static HttpResponseMessage getObtenerTicket(string token)
        {
            try
            {
                var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(10);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.Url.ClientesVentasGenerarTicket;

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }

}
