/*
 * Reads, creates and deletes expenses at the Gastos endpoint, through a GET filtered by employee
 * and day, a JSON POST, and a DELETE by id. Each call uses a fresh HttpClient with the Bearer
 * token, blocks on the result and returns 409 Conflict on any exception.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using PrisaRel.Clases;
using PrisaRelGastos;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
	class PeticionGastos
	{
        public static HttpResponseMessage getListaGastos(DateTime fecha, string token)
        {
			try
			{
				var client = new HttpClient();
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

				// The employee id is not a parameter; it is read from LoginPage.usuario, so that
				// user must be set before this runs. An exception while reading it is caught like
				// a network failure and also gives 409.
				string url = Conexion.AddUrl2Parameter(Conexion.Url.Gastos, "IdEmpleado", LoginPage.usuario.IdTrabajador.ToString(),
                    "fecha", fecha.ToString("MM-dd-yyyy"));

				var HttpResponse = client.GetAsync(url).Result;

				return HttpResponse;
			}
			catch (Exception)
			{
				return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
			}
        }

        public static HttpResponseMessage insertaGasto(GastosModel gasto, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string url = Conexion.Url.Gastos;

                // Serialized with Newtonsoft defaults rather than Converter.Settings, so null
                // members appear in the body. The Content-Disposition: attachment header is added
                // as in the other POSTs.
                var content = new StringContent(
                    JsonConvert.SerializeObject(gasto),
                    Encoding.UTF8, "application/json"
                    );
                content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");

                //Realizamos la llamada ala Api  
                HttpResponseMessage HttpResponse = client.PostAsync(url, content).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
        public static HttpResponseMessage deleteGasto(int Id, string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                // Id 42 yields ".../Gastos?id=42", sent with DELETE and no body.
                string url = Conexion.AddUrlParameter(Conexion.Url.Gastos, "id", Id.ToString());

                var HttpResponse = client.DeleteAsync(url).Result;

                return HttpResponse;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }



}
