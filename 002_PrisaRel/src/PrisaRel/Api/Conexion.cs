/*
 * Holds the server base address and builds request URLs from it. The nested Url class turns the
 * base address into one fixed string per endpoint. The AddUrl…Parameter helpers then append
 * query-string pairs to those strings before the Peticion classes send them. The base address is
 * shared static state, and actualizarConexion has to run before any Url field is first read,
 * because the endpoint strings are combined only once.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

using Xamarin.Forms;
using PrisaRel.Clases;
using PrisaRelAccionesTrabajador;
using System.Web;

namespace PrisaRel.Api
{
    public static class Conexion
    {

        #region public calls

        public static string ApiUrl = "";

        /// <summary>
        /// Only replaces ApiUrl. The Url fields already computed keep the address they were built
        /// with, so a server change after the first Url access does not reach them.
        /// </summary>
        public static void actualizarConexion(string server)
        {
            ApiUrl = server;
        }

        public static string AddUrlParameter(string url, string key, string value)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            // The indexer replaces any values already stored under the key. A key that is already
            // in the query therefore ends up with the new value only, not a second copy.
            values[key] = value;
            // The collection's ToString URL-encodes names and values and joins the pairs with '&'.
            // The Query setter then adds the leading '?'.
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        /// <summary>
        /// Same steps as AddUrlParameter with two pairs set in order. If key2 equals key, value2 is
        /// the one kept.
        /// </summary>
        public static string AddUrl2Parameter(string url, string key, string value, string key2, string value2)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        public static string AddUrl3Parameter(string url, string key, string value, string key2, string value2, string key3, string value3)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            values[key3] = value3;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        public static string AddUrl4Parameter(string url, string key, string value, string key2, string value2, string key3, string value3, string key4, string value4)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            values[key3] = value3;
            values[key4] = value4;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        /// <summary>
        /// Sets eight pairs in argument order. As in the smaller variants, a repeated key keeps
        /// only its last value.
        /// </summary>
        public static string AddUrl8Parameter(string url,
            string key, string value,
            string key2, string value2,
            string key3, string value3,
            string key4, string value4,
            string key5, string value5,
            string key6, string value6,
            string key7, string value7,
            string key8, string value8)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            values[key3] = value3;
            values[key4] = value4;
            values[key5] = value5;
            values[key6] = value6;
            values[key7] = value7;
            values[key8] = value8;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        public static string AddUrl10Parameter(string url,
            string key, string value,
            string key2, string value2,
            string key3, string value3,
            string key4, string value4,
            string key5, string value5,
            string key6, string value6,
            string key7, string value7,
            string key8, string value8,
            string key9, string value9,
            string key10, string value10)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            values[key3] = value3;
            values[key4] = value4;
            values[key5] = value5;
            values[key6] = value6;
            values[key7] = value7;
            values[key8] = value8;
            values[key9] = value9;
            values[key10] = value10;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }

        public static string AddUrl11Parameter(string url,
            string key, string value,
            string key2, string value2,
            string key3, string value3,
            string key4, string value4,
            string key5, string value5,
            string key6, string value6,
            string key7, string value7,
            string key8, string value8,
            string key9, string value9,
            string key10, string value10,
            string key11, string value11)
        {
            UriBuilder uri = new UriBuilder(url);
            var values = System.Web.HttpUtility.ParseQueryString(uri.Query);
            values[key] = value;
            values[key2] = value2;
            values[key3] = value3;
            values[key4] = value4;
            values[key5] = value5;
            values[key6] = value6;
            values[key7] = value7;
            values[key8] = value8;
            values[key9] = value9;
            values[key10] = value10;
            values[key11] = value11;
            uri.Query = values.ToString();
            return uri.Uri.ToString();
        }
        #endregion

        #region URL's

        /// <summary>
        /// Endpoint strings, each computed once from ApiUrl when this class's static fields are
        /// initialized. That happens no later than the first read of any of them. Every field keeps
        /// whatever ApiUrl held at that moment.
        /// </summary>
        public static class Url
        {
            /// <summary>
            /// Path.Combine joins with the platform directory separator, not by URL rules. It
            /// returns the second argument unchanged when that argument is rooted, so a relative
            /// part starting with '/' would discard ApiUrl.
            /// </summary>
            public static string Login = Path.Combine(ApiUrl, "login/login");
            public static string LoginPorNotificacion = Path.Combine(ApiUrl, "login/loginnotification");
            public static string CheckAuthentication = Path.Combine(ApiUrl, "login/auth_test");
            public static string TokenRefresh = Path.Combine(ApiUrl, "login/token_refresh");

            //Clientes
            public static string ClientesList = Path.Combine(ApiUrl, "wappclientes/buscar");
            public static string AccionesTrabajadorList = Path.Combine(ApiUrl, "wappaccionestrabajador");

            //Stock
            public static string ClientesVentasList = Path.Combine(ApiUrl, "Stocks");
            public static string ClientesPedidoPredefinido = Path.Combine(ApiUrl, "Stocks/generarPedidoPredefinido");
            public static string ClientesDevolucionList = Path.Combine(ApiUrl,"Stocks/devoluciones");
            public static string ClientesVentasGenerarTicket = Path.Combine(ApiUrl, "Stocks/generarTicket");
            public static string ClientesVentasBorrarTicket = Path.Combine(ApiUrl, "Stocks/borrarTicket");
            public static string FacturaSimplificada = Path.Combine(ApiUrl, "Stocks/FacturaSimplificada");

            /// <summary>
            /// TraspasosList, GetEntrada and ClientesVentasList all resolve to the same Stocks
            /// endpoint. Callers tell operations apart only by HTTP verb, query parameters or an
            /// added suffix.
            /// </summary>
            public static string TraspasosList = Path.Combine(ApiUrl, "Stocks");
            public static string AlmacenesEstadoList = Path.Combine(ApiUrl, "WAPPAlmacenEstadoActual");
            public static string UsuariosInternos = Path.Combine(ApiUrl, "UsuariosInternos");

            public static string Clientes = Path.Combine(ApiUrl, "Clientes");

            public static string Gastos = Path.Combine(ApiUrl, "Gastos");

            //Pendientes
            public static string  PendientesList = Path.Combine(ApiUrl, "WAPPPendientes");

            //Pedidos
            public static string Pedidos = Path.Combine(ApiUrl, "ClientesPedido");
            public static string ClientesProductosPredefinido = Path.Combine(ApiUrl, "ClientesPedido/clientesProductosPredefinido");

            //Materiales
            public static string Materiales = Path.Combine(ApiUrl, "Materiales");

            //Materiales
            public static string WAPPMateriales = Path.Combine(ApiUrl, "WAPPMateriales");

            public static string ClienteMaterial = Path.Combine(ApiUrl, "ClientesMateriales");

            public static string resumen = Path.Combine(ApiUrl, "WAPPResumen");

            public static string ClientesVisitas = Path.Combine(ApiUrl,"WAPPClientesvisitas");

            public static string AddOrUpdateRegistroNotificacion = Path.Combine(ApiUrl,"AppRegistrosNotificaciones");

            public static string WAPPRutaClientes = Path.Combine(ApiUrl,"WAPPRutaClientes");

            /// <summary>
            /// PeticionEntrada appends "/GetEntrada" to this string by plain concatenation, not
            /// Path.Combine.
            /// </summary>
            public static string GetEntrada = Path.Combine(ApiUrl, "Stocks");

            /// <summary>
            /// The path segment is WAPPFacturasPendiente, and PeticionFacturasCobradas uses it for
            /// both of its calls.
            /// </summary>
            public static string WAPPFacturasCobradas = Path.Combine(ApiUrl, "WAPPFacturasPendiente");

            public static string WAPPClienteMaterial = Path.Combine(ApiUrl, "WAPPClienteMaterial");
        }
        #endregion

    }
}
