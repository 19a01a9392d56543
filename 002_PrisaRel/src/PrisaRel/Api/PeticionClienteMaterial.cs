/*
 * Sends client-material changes to the ClientesMateriales endpoint. insertaClienteMaterial posts
 * the model as a JSON body, while actualizarRetiroCongelador sends a PATCH with no body whose id,
 * employee and date travel in the query string. Both authenticate with a Bearer token, block on
 * the result and map any exception to a 409 Conflict response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using PrisaRelClienteMaterial;
using Newtonsoft.Json;


namespace PrisaRel.Api
{
    class PeticionClienteMaterial
    {

        public static HttpResponseMessage insertaClienteMaterial(ClientesMaterialModel material, string token)
        {

            try
            {
                var client = new HttpClient();

                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string url = Conexion.Url.ClienteMaterial;
                // Serialized with Newtonsoft's default settings rather than Converter.Settings, so
                // null members are written into the JSON.
                var content = new StringContent(
                    JsonConvert.SerializeObject(material),
                    Encoding.UTF8, "application/json"
                    );
                // Adds a Content-Disposition: attachment header to the body alongside its
                // application/json type.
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

        public static HttpResponseMessage actualizarRetiroCongelador(int id, int idEmpleado, DateTime fechaRetiro, string token)
        {
            try
            {
                using (HttpClientHandler handler = new HttpClientHandler())
                {
                    using (HttpClient httpClient = new HttpClient(handler))
                    {
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                        // The date is formatted month first with hyphens, so month 12, day 5
                        // becomes "12-05-" followed by the four-digit year.
                        var path = Conexion.AddUrl3Parameter(Conexion.Url.ClienteMaterial, "Id", id.ToString(), "IdEmpleado", idEmpleado.ToString(), "fecha", fechaRetiro.ToString("MM-dd-yyyy"));
                        var method = new HttpMethod("PATCH");
                        using (var httpRequestMessage = new HttpRequestMessage(method, path))
                        {
                            // Once SendAsync has completed, the using blocks dispose the request,
                            // client and handler. The response itself is returned undisposed.
                            var response = httpClient.SendAsync(httpRequestMessage).Result;
                            return response;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
