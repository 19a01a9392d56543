/*
 * Static wrappers for the order and predefined-product endpoints, each sending one authenticated
 * request and waiting on .Result for the reply. Lists and per-client data are read with GET, and a
 * new order is posted as JSON. Status changes, employee assignment and predefined-product
 * insertion are PATCH requests with no body, whose data lives only in the query string built by
 * the Conexion.AddUrlNParameter helpers. Dates go into that query as text in two fixed day-first
 * patterns. Every method creates its own client and turns any exception into a local 409 Conflict
 * response, so the status code is the only failure signal.
 */
using PrisaRelPedidoClienteConsultaDatosModel;
using System;
using System.Net.Http.Headers;
using System.Text;

namespace PrisaRel.Api
{
    class PeticionPedidos
    {
        /// <summary>
        /// Reads Conexion.Url.Pedidos with no filter at all.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getListaPedidosPendientes(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        
                string urlPeticion = Conexion.Url.Pedidos;

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }

        /// <summary>
        /// Queries the orders endpoint with estado as the only filter, and the value sent is the
        /// literal string True.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getListaUsuariosCortos(string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

                string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.Pedidos, "estado","True");

                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);

                return mensajeRetorno;
            }
        }

        /// <summary>
        /// Narrows the orders endpoint to one client through the idcliente query value.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage getDatosClientePedidos(int idcliente, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.Pedidos, "idcliente", idcliente.ToString());
                return client.GetAsync(urlPeticion).Result;
            }
            catch (Exception)
            {
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }

        public static System.Net.Http.HttpResponseMessage insertaPedido(PedidoClienteConsultaDatosModel pedido, string token)
        {
            try
            {
                System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                string urlPeticion = Conexion.Url.Pedidos;

                // The order is serialized with Newtonsoft.Json defaults and sent as UTF-8 JSON
                // with a Content-Disposition of attachment, the same shape insertaMaterial uses.
                var contentPost = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(pedido), System.Text.Encoding.UTF8, "application/json");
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
        /// Updates an order with a PATCH that has no body: the eight name/value pairs in the query
        /// carry everything. Latitud and Longitud arrive already as strings and are passed
        /// unchanged, so their format is up to the caller.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage actualizarPedido(int idempleado, int idpedido, DateTime FechaTrabajo, DateTime FechaMovil, int IdAlmacen, string Latitud, string Longitud, int tipo, string token)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                        // FechaTrabajo keeps only day, month and four-digit year, while FechaMovil
                        // adds 24-hour hours and minutes. In these custom patterns '/' is replaced
                        // by the current culture's date separator, not kept as a fixed slash.
                        string urlPeticion = Conexion.AddUrl8Parameter(Conexion.Url.Pedidos, "idempleado", idempleado.ToString(), "idpedido", idpedido.ToString(), "fechatrabajo", FechaTrabajo.ToString("dd/MM/yyyy"), "fechamovil", FechaMovil.ToString("dd/MM/yyyy HH:mm"), "idalmacen", IdAlmacen.ToString(), "latitud", Latitud, "longitud", Longitud,"tipo",tipo.ToString());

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
                // This is reached for failures while building the URL or formatting dates too, not
                // only for network errors.
                System.Net.Http.HttpResponseMessage mensajeRetorno = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.Conflict);
                return mensajeRetorno;
            }
        }

        /// <summary>
        /// Assigns employee idempleado to order idpedido through a PATCH that carries just those
        /// two query values.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage actualizaEmpleadoPedido(int idempleado, int idpedido, string token)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer",token);
                        string urlPeticion = Conexion.AddUrl2Parameter(Conexion.Url.Pedidos, "idempleado", idempleado.ToString(), "idpedido", idpedido.ToString());
                  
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

        /// <summary>
        /// Records a predefined product for a client on Conexion.Url.ClientesProductosPredefinido,
        /// using a PATCH with no body that carries eleven query values.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage insertarProductoPredefinido(int idempleado, int idCliente, int idClienteProductoCabecera, DateTime FechaTrabajo, DateTime FechaMovil, int IdAlmacen, string Latitud, string Longitud, string ticket,int idEstadoAlbaran,int idAccion, string token)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                        // ticket.ToString() throws when ticket is null, so a null ticket ends in
                        // the 409 fallback instead of being sent. The dates use the same two
                        // patterns as actualizarPedido.
                        string urlPeticion = Conexion.AddUrl11Parameter(Conexion.Url.ClientesProductosPredefinido, "idempleado", idempleado.ToString(), "idCliente", idCliente.ToString(), "idClienteProductoCabecera", idClienteProductoCabecera.ToString(), "fechatrabajo", FechaTrabajo.ToString("dd/MM/yyyy"), "fechamovil", FechaMovil.ToString("dd/MM/yyyy HH:mm"), "idalmacen", IdAlmacen.ToString(), "latitud", Latitud, "longitud", Longitud, "ticket", ticket.ToString(),"idestadoalbaran",idEstadoAlbaran.ToString(),"idaccion",idAccion.ToString());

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

        /// <summary>
        /// Reads a client's predefined products with a GET sent through SendAsync and an explicit
        /// HttpRequestMessage rather than GetAsync. As a result, the client and request are
        /// disposed in the same way as in the PATCH methods.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage obtenerProductoPredefinido(int idCliente, string token)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler())
                {
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                        string urlPeticion = Conexion.AddUrlParameter(Conexion.Url.ClientesProductosPredefinido, "idCliente", idCliente.ToString());

                        using (var request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("GET"), urlPeticion))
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
