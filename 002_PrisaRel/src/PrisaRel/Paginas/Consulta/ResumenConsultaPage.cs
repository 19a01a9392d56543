using System;
using System.Net.Http;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Consulta
{
    /// <summary>
    /// Daily summary of the logged-in worker: the page of the total summary (same header, date search and
    /// totals), filled with this worker's summary only.
    /// </summary>
    public class ResumenConsultaPage : ResumenTotalConsultaPage
    {
        public ResumenConsultaPage()
        {
            Title = "Resumen diario.";
        }

        protected override HttpResponseMessage peticionResumen(DateTime fecha)
        {
            return Api.PeticionResumen.getListaResumenClientes(fecha, LoginPage.usuario.Token);
        }
    }
}
