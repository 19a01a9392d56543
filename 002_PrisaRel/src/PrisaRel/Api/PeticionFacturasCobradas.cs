/*
 * Talks to the WAPPFacturasPendiente endpoint through Conexion.Url.WAPPFacturasCobradas. One GET
 * registers an invoice by employee and date, and the other lists an employee's invoices. Both put
 * their data in the query string, block on the result and return 409 Conflict on any exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRel.Clases;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionFacturasCobradas
    {
        /// <summary>
        /// The write goes through a GET carrying idfactura, idempleado and fechaCobro. The date is
        /// sent month first with hyphens, so month 12, day 5 starts "12-05-".
        /// </summary>
        public static HttpResponseMessage registrarFacturaCbrada(int idempleado, 
        int idfactura,
        DateTime fecha,
        string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrl3Parameter(Conexion.Url.WAPPFacturasCobradas, 
                "idfactura", idfactura.ToString(),
                "idempleado", idempleado.ToString(),
                "fechaCobro", fecha.ToString("MM-dd-yyyy"));

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
        /// <summary>
        /// Same URL and verb as registrarFacturaCbrada; only the parameter set differs.
        /// </summary>
        public static HttpResponseMessage getFacturasEmpleados(
            int idEmpleado,
            string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.WAPPFacturasCobradas, "idempleado", idEmpleado.ToString());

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
