/*
 * Fetches the current warehouse state with an authenticated GET to AlmacenesEstadoList. It blocks
 * until the response arrives and turns any exception into a 409 Conflict response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRelStock;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionAlmacenes
    {
        public static HttpResponseMessage getListaAlmacenes(string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string url = Conexion.Url.AlmacenesEstadoList;
                // Result blocks the calling thread for up to HttpClient's default 100-second
                // timeout.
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
