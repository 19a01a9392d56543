/*
 * Records and reads client visits at the WAPPClientesvisitas endpoint, all through authenticated
 * GET requests whose data sits in the query string. Registration sends client, employee and GPS
 * coordinates, and the two readers filter by client or by date. Each call blocks on the result and
 * turns any exception into a 409 Conflict response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRel.Clases;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace PrisaRel.Api
{
    class PeticionClientesVisitas
    {
        public static HttpResponseMessage registrarClientevisita(
            int idCliente,
            int idEmpleado,
            Location location,
            string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                // Latitude and longitude use double.ToString() with the current culture, so the
                // decimal separator follows the device locale. A null location throws inside the
                // try and comes back as 409.
                string url = Conexion.AddUrl4Parameter(Conexion.Url.ClientesVisitas, "idcliente", idCliente.ToString(),
                    "idempleado", idEmpleado.ToString(),
                    "latitud", location.Latitude.ToString(),
                    "longitud", location.Longitude.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Reads every visit of one client by passing only idcliente.
        /// </summary>
        public static HttpResponseMessage getClienteVisitaTodas(
            int idCliente, 
            string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesVisitas, "idcliente", idCliente.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Sends only the day, month first with hyphens. No employee id is added to the query.
        /// </summary>
        public static HttpResponseMessage getEmpleadoVisita(DateTime fecha, 
            string token)
        {
            try
            {
                var client = new HttpClient();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesVisitas, "fecha", fecha.ToString("MM-dd-yyyy"));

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
