/*
 * Sends device registrations and notifications to the AppRegistrosNotificaciones endpoint. A
 * registration goes out as a PUT of the model's own JSON, and a notification as a POST of an
 * anonymous object. Unlike the other request classes, failures here come back as 500 Internal
 * Server Error rather than 409.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRel.Clases;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    public class PeticionesNotificaciones
    {
        public static HttpResponseMessage registraDispositivo(
            AppRegistroNotificaciones registro,
            string token)
        {
            try
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string url = Conexion.Url.AddOrUpdateRegistroNotificacion;
                var content = new StringContent(AppRegistroNotificaciones.ToJson(registro), System.Text.Encoding.UTF8, "application/json");

                var response = client.PutAsync(url, content).Result;

                // Reading the body as a string blocks until the whole response body has arrived.
                var jsonString = response.Content.ReadAsStringAsync().Result;

                return response;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
            }
        }

        public static HttpResponseMessage enviarNotificacion(string titulo, string mensaje, int[] idUsuarios, string[] tags, string wsToken)
        {
            try
            {
                // Serialized with default settings, so the JSON names are exactly sender, content,
                // tags, idUsuarios and status. status is always the string "1", and a null tags or
                // idUsuarios array is written as null.
                var request = new
                {
                    sender = titulo,
                    content = mensaje,
                    tags,
                    idUsuarios,
                    status = "1"
                };
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", wsToken);
                string url = Conexion.Url.AddOrUpdateRegistroNotificacion;
                var content = new StringContent(JsonConvert.SerializeObject(request), System.Text.Encoding.UTF8, "application/json");
                // POSTs to the same URL that registraDispositivo PUTs to; only the verb and body
                // shape differ.
                var response = client.PostAsync(url, content).Result;
                return response;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError);
            }
        }
    }

}
