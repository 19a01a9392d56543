/*
 * Fetches the stock entries with an authenticated GET to the Stocks endpoint plus a "/GetEntrada"
 * suffix. It blocks for the response and returns a 409 Conflict on any exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRelStock;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionEntrada
    {
        public static HttpResponseMessage getListaEntrada(string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Concatenated rather than combined, giving ".../Stocks/GetEntrada".
                string url = Conexion.Url.GetEntrada + "/GetEntrada";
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
