using System;
using System.Net.Http;

namespace PrisaRel.Api
{
    /// <summary>
    /// Asks the company-code directory (LoginPage.server) for the address of the company's server.
    /// </summary>
    public class PeticionURL
    {
        public static HttpResponseMessage getURL(string codigo)
        {
            try
            {
                HttpClient client = new HttpClient();
                string urlPeticion = Conexion.AddUrlParameter(LoginPage.server + "/url", "codigo", codigo);

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
