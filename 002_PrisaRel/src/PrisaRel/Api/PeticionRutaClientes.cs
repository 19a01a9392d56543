using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    public class PeticionRutaClientes
    {
        /// <summary>
        /// Clients of one route, in the order they are visited.
        /// </summary>
        public static HttpResponseMessage getListaRutaClientes(int idRuta, string token)
        {
            try
            {
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.WAPPRutaClientes, "idRuta", idRuta.ToString());

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
