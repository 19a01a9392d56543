/*
 * Reads and updates pending items at Conexion.Url.PendientesList, one authenticated request per
 * call, waiting on .Result. The list can be read whole or filtered by client. An update is a PATCH
 * with no body, identified by ticket, employee, date and client in the query string. Every failure
 * comes back as a locally built 409 Conflict.
 */
using System;
using System.Net.Http.Headers;

namespace PrisaRel.Api
{
    class PeticionPendientes
    {
        public static System.Net.Http.HttpResponseMessage getListaPendientesTodos(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The unfiltered list uses the bare URL with no query values at all.
                string urlPeticion = Conexion.Url.PendientesList;

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }
        public static System.Net.Http.HttpResponseMessage getListaPendientesClientes(int idCliente, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The client filter always sends _tipo=1 alongside idcliente, while the whole-list
                // call sends neither.
                string urlPeticion = Conexion.AddUrl2Parameter(Conexion.Url.PendientesList, "idcliente", idCliente.ToString(), "_tipo", "1");
                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }

        /// <summary>
        /// fecha is sent month first as MM-dd-yyyy with hyphens, unlike the day-first patterns used
        /// for orders, so the two formats cannot be swapped.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage actualizarPendiente(int idempleado, DateTime fecha,string ticket,int idcliente, string token)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                        // Only the date is culture-independent in shape here; idempleado and
                        // idcliente are plain integer text and ticket is passed as given.
                        string urlPeticion = Conexion.AddUrl4Parameter(Conexion.Url.PendientesList, "ticket", ticket, "idempleado", idempleado.ToString(), "fecha",fecha.ToString("MM-dd-yyyy"),"idcliente", idcliente.ToString());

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
