using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using PrisaRel.Clases;
using PrisaRelUsuarioInternoPachModel;
using Xamarin.Forms;

namespace PrisaRel.Api
{
    class PeticionUsuarioInterno
    {
        /// <summary>
        /// Opens a session from a push notification: sends this device's registration, with no token.
        /// </summary>
        public static HttpResponseMessage logInPorNotificacion(AppRegistroNotificaciones registro)
        {
            try
            {
                // The start from a notification comes before any LoginPage has set the server, and
                // Conexion.Url keeps the root it is first built with.
                if (string.IsNullOrEmpty(Conexion.ApiUrl) && Application.Current.Properties.ContainsKey("server"))
                    Conexion.actualizarConexion(Application.Current.Properties["server"].ToString());
                HttpClient client = new HttpClient();
                var content = new StringContent(AppRegistroNotificaciones.ToJson(registro), System.Text.Encoding.UTF8, "application/json");

                return client.PostAsync(Conexion.Url.LoginPorNotificacion, content).Result;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Changes the working date and warehouse of the user the token belongs to (PATCH).
        /// </summary>
        public static HttpResponseMessage actualizarDatosTrabajo(UsuarioInternoPachModel datos, string token)
        {
            try
            {
                HttpClient client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var content = new StringContent(JsonConvert.SerializeObject(datos), System.Text.Encoding.UTF8, "application/json");

                return client.SendAsync(new HttpRequestMessage(new HttpMethod("PATCH"), Conexion.Url.UsuariosInternos) { Content = content }).Result;
            }
            catch (Exception)
            {
                return new HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
            }
        }
    }
}
