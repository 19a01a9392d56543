/*
 * Wraps the server's material endpoints in static methods. Each method builds a URL from Conexion,
 * puts the caller's token in a Bearer Authorization header, sends one request and blocks on
 * .Result until the response arrives. Lists are read with GET and a new material is posted as
 * JSON. The NFC assignment is a PATCH whose data travels only in the query string. No state is
 * shared between calls because every method creates its own HttpClient. Any exception becomes a
 * locally built 409 Conflict response, so callers must check the status code rather than catch.
 */
using System;
using System.Net.Http.Headers;
using System.Text;
using Xamarin.Essentials;
using static PrisaRelMateriales.MaterialesModel;

namespace PrisaRel.Api
{
    class PeticionMaterial
    {
        /// <summary>
        /// Reads the whole material list from Conexion.Url.Materiales with no query parameters,
        /// unlike the overload below that narrows by id.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getListaMaterial(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
               
                string urlPeticion = Conexion.Url.Materiales;

                // .Result waits synchronously, and a failed send arrives wrapped in an
                // AggregateException, which the catch handles like any other exception.
                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                // This 409 is built locally with no content and no request attached, yet a genuine
                // 409 from the server carries the same status code.
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }
        /// <summary>
        /// Same endpoint as the parameterless overload, with idMaterial passed to
        /// Conexion.AddUrlParameter under the name id.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getListaMaterial(int idMaterial, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.Materiales, "id", idMaterial.ToString());
                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }

        /// <summary>
        /// location must be non-null because its Latitude is read while the URL is built, and a
        /// null throws there and ends in the 409 fallback. Both coordinates are converted with the
        /// current culture's ToString, so the decimal separator follows the device locale.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getMaterialNFC(string idNFC, int idEmpleado, Xamarin.Essentials.Location location, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);

                string urlPeticion = Conexion.AddUrl4Parameter(Conexion.Url.WAPPMateriales, "idNFC", idNFC, "idempleado", idEmpleado.ToString(),"latitud",location.Latitude.ToString(),"longitud",location.Longitude.ToString());
              
                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }

       
        public static System.Net.Http.HttpResponseMessage insertaMaterial(PrisaRelMateriales.MaterialesModel material, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                string urlPeticion = Conexion.Url.Materiales;

                // The whole model is serialized with Newtonsoft.Json defaults, so property names
                // go out as declared on MaterialesModel.
                var contentPost = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(material), System.Text.Encoding.UTF8, "application/json");
                // The body carries a Content-Disposition of attachment in addition to its JSON
                // content type.
                contentPost.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
                System.Net.Http.HttpResponseMessage response = client.PostAsync(urlPeticion, contentPost).Result;
                return response;
            }
            catch (Exception)
            {

                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;


            }
        }

        /// <summary>
        /// Assigns an NFC tag to material id with a PATCH that has no body. The tag travels in the
        /// query parameter named token, separate from the Bearer token in the header.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage actualizarNFC(int id, string idNFC, string token)
        {
            try
            {
                // Unlike the GET methods, the handler, client and request here are disposed when
                // these blocks exit, after the response has been handed back.
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                        string urlPeticion = Conexion.AddUrl2Parameter(Conexion.Url.Materiales, "IdMaterial", id.ToString(),"token", idNFC);

                        var method = new System.Net.Http.HttpMethod("PATCH");
                        using (var request = new System.Net.Http.HttpRequestMessage(method, urlPeticion))
                        {
                            return client.SendAsync(request).Result;
                        }
                    }
                }
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }
    }
}
