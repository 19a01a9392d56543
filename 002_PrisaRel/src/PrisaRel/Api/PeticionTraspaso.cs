using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    public class PeticionTraspaso
    {
        /// <summary>
        /// Transfers of the worker on the working date, with the products and warehouses to move between.
        /// </summary>
        public static HttpResponseMessage getListaTraspaso(DateTime fechaTrabajo, int idTrabajador, string token)
        {
            try
            {
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string urlPeticion = Conexion.AddUrl2Parameter(Conexion.Url.TraspasosList, "fecha", fechaTrabajo.ToString("MM-dd-yyyy"), "idEmpleado", idTrabajador.ToString());

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
