/*
 * Searches clients by sending the given text as the "name" query parameter of an authenticated GET
 * to ClientesList, blocking for the reply.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    class PeticionClientes
    {
        public static HttpResponseMessage getListaClientes(string remolque, string token)
        {
            try
            {
                var client = new HttpClient();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.ClientesList, "name", remolque);

                var HttpResponse = client.GetAsync(url).Result; 

                return HttpResponse;
            }
            catch (Exception)
            {
                // Any exception becomes a new 409 Conflict response.
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
