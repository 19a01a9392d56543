/*
 * Remembers the last searched date and refreshes the page only when the user picks a different
 * one.
 */
using System;
using System.Collections.Generic;
using PrisaRel.ResumenConsulta;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Consulta
{
    public partial class ResumenTotalConsultaPage : ContentPage
    {
        /// <summary>
        /// Starts at DateTime.MinValue, so the first click refreshes for any other picker date.
        /// </summary>
        private DateTime fechaBusqueda;
        List<ResumenConsultaModel> datos;

        /// <summary>
        /// The summaries of every worker; ResumenConsultaPage asks only for the logged-in worker's.
        /// </summary>
        protected virtual System.Net.Http.HttpResponseMessage peticionResumen(DateTime fecha)
        {
            // Passes the logged-in user's token from LoginPage along with the date.
            return Api.PeticionResumen.getListaResumenTodas(fecha, LoginPage.usuario.Token);
        }

        private void BtnFinger_Clicked(object sender, EventArgs e)
        { 

            // A repeat click with the same date skips the refresh.
            if(EntryFecha.Date != fechaBusqueda)
            {
                fechaBusqueda = EntryFecha.Date;
                refreshPage();
            }
        }
    }
}
