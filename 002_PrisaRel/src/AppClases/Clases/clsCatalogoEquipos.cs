using Xamarin.Forms;

namespace AppClases.Clases
{
    /// <summary>
    /// Ésta clase es el objeto para los catalogos de equipos
    /// </summary>
    public class clsCatalogoEquipos : clsCatalogosGeneral
    {
        /// <summary>
        /// Used as the equipment id passed on to other pages.
        /// </summary>
        public int Id_Cat_Equipos { get; set; }

        public int Id_Cat_Cliente { get; set; }

        public string Cliente { get; set; }


        public string Modelo { get; set; }
        public string Titulo { get; set; }
        /// <summary>
        /// Picks which page the main menu opens, matched by its exact text.
        /// </summary>
        public string Menu { get; set; }
    }
}
