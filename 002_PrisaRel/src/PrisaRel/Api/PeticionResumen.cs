/*
 * Fetches daily summaries from Conexion.Url.resumen for one date, either limited to the logged-in
 * worker or for everyone. Each uses a blocking GET with a Bearer token, and any exception becomes
 * a local 409 Conflict.
 */
using System;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    class PeticionResumen
    {
        public static System.Net.Http.HttpResponseMessage getListaResumenClientes(DateTime fecha, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The worker id comes from the static LoginPage.usuario, so login must have set it
                // first. If it is null, the resulting NullReferenceException lands in the catch
                // and the caller gets 409. The date goes month first with hyphens.
                string urlPeticion = Conexion.AddUrl2Parameter(Conexion.Url.resumen, "fecha", fecha.ToString("MM-dd-yyyy"), "idEmpleado", LoginPage.usuario.IdTrabajador.ToString());

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }

        public static System.Net.Http.HttpResponseMessage getListaResumenTodas(DateTime fecha, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // Uses the same month-first date format as the per-worker call but sends no
                // idEmpleado, so no login state is read.
                string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.resumen, "fecha", fecha.ToString("MM-dd-yyyy"));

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
