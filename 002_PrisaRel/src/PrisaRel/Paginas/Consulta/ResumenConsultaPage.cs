using System;
using Xamarin.Forms;

namespace PrisaRel.Paginas.Consulta
{
    /// <summary>
    /// Daily summary per client of the logged-in worker. Written by the summaries issue.
    /// </summary>
    public class ResumenConsultaPage : ContentPage
    {
        public ResumenConsultaPage()
        {
            throw new NotImplementedException();
        }
    }
}
