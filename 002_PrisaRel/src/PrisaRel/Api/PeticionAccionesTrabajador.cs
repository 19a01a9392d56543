/*
 * Fetches the list for one worker with a GET to AccionesTrabajadorList. The worker id goes in the
 * "id" query parameter and the token in a Bearer header.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRelAccionesTrabajador;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionAccionesTrabajador
    {
        public static HttpResponseMessage getListaAccionesTrabajador(int idTrabajador,string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.AddUrlParameter(Conexion.Url.AccionesTrabajadorList, "id", idTrabajador.ToString());

                var HttpResponse = client.GetAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                // Any exception, a failed connection included, ends here as a new 409 Conflict
                // response. A real 409 from the server therefore looks the same to the caller.
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        
        
    }
}
