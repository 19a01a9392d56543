/*
 * Reads two predefined-product listings from sub-paths of the orders endpoint. Each uses a
 * Bearer-authenticated GET that blocks on .Result and falls back to a local 409 Conflict on any
 * exception.
 */
using System;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    class PeticionPredefinidos
    {

        public static System.Net.Http.HttpResponseMessage getListaProductoPredefinidosCantidadesGrupos(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The path is appended by plain string concatenation, so if Conexion.Url.Pedidos
                // ended with a slash the URL would contain two.
                string urlPeticion = Conexion.Url.Pedidos + "/wappProductoPredefinidosCantidadesGrupos";

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }

        public static System.Net.Http.HttpResponseMessage getListaClientesProductosPredefinidos(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Same base and concatenation as the grouped-quantities call; only the final path
                // segment differs.
                string urlPeticion = Conexion.Url.Pedidos + "/wappClientesProductosPredefinido";

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }
    }
}
