/*
 * Shows the equipment held in App.prmEquipoActual, with its menu lists, photos and
 * pending-maintenance notes, and sends each tap to another page. The constructor attaches the menu
 * and detail list handlers. OnAppearing fills the lists from shared App state, picks which image
 * to show and attaches the photo and observation handlers. Detail taps go through
 * AbrirEspecificoPage, which picks the target page from a key string, and OmitirPass limits the
 * "DineroFecha" page to three user codes. The map taps open GeolocalizadorPage and retry once
 * IniciarPropiedadesApp reports true.
 */
using AppClases.Clases;
using AppClases.Catalogos;
using System;
using System.Linq;
using Xamarin.Forms;
using AppClases;
using System.Threading.Tasks;

namespace PrisaRel.Paginas.EquiposZalbetro
{
    /// <summary>
    /// Pagina para visualizar toda la información relacionada con el equipo
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipalEquipoPage : ContentPage
    {
        #region Variables y otros objetos
        public String Version = "DH 23032021 1351";
        public bool ParametroEdiccionEquipo;
        /// <summary>
        /// Set on the first OnAppearing so the observations handler is attached only once, even
        /// though the page can appear many times.
        /// </summary>
        private bool observacionesSuscritas;

        #endregion

        #region Inicializacion o constructor de la clase
        public PrincipalEquipoPage()
        {
            // Must run first: it creates repetidorEquipo and the other named controls that the
            // handlers below use.
            InitializeComponent();

            //Iniciando acciones cuando toca el botón del menu
            repetidorEquipo.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                clsCatalogoEquipos catalogoEquipo = (clsCatalogoEquipos)e.SelectedItem;
                // Menu text is matched exactly, and any other value leaves the page where it is.
                switch (catalogoEquipo.Menu)
                {
                    case "Equipos":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoEquipoPage(false));
                        break;
                    case "Ultimo Mantenimiento":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoServicioRealizadoPage());
                        break;
                    case "Ultimo Mantenimiento Preventivo":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoPreventivoPage());
                        break;
                }
            };

            //Iniciando acciones cuando toca algún dato
            repetidorInformacionEquipo.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                // SelectedItem is typed object, so dynamic reads Key at runtime. Each case then
                // casts the item to clsCatalogoGeneral to read its other fields.
                switch (((dynamic)e.SelectedItem).Key)
                {
                    case "Cambiar Etiqueta NFC":
                        //OCULTANDO MENSAJE DE OBSERVACIONES 
                        gridMensajeObservaciones.IsVisible = false;

                        clsCatalogoGeneral etiqueta = (clsCatalogoGeneral)e.SelectedItem;

                        // The equipment's NFC writer opens only when the row value equals the
                        // current equipment's Codigo_NFC. A row showing a different code only gets
                        // the alert.
                        if (etiqueta.Value == App.prmEquipoActual.Codigo_NFC)
                        {
                            Application.Current.MainPage.Navigation.PushAsync(new EscribirDatoNFC("Equipo", "", App.prmEquipoActual.Id_Cat_Equipos.ToString()));
                            break;
                        }
                        else
                        {
                            await DisplayAlert("ALERTA", "Ésta etiqueta NFC no le pertenece a este Equipo/Maquinaria", "OK");
                        }
                        break;
                    case "Historial":
                        await Navigation.PushAsync(new HistorialComentariosPage(""));
                        break;
                    case "EquipoCodigo":
                        clsCatalogoGeneral catEquipoCodigo = (clsCatalogoGeneral)e.SelectedItem;
                        // Passing "Código" sends the tap to the specifications page, which
                        // AbrirEspecificoPage opens whether or not the row is editable.
                        await AbrirEspecificoPage(catEquipoCodigo.EditableBool, catEquipoCodigo.Value, "Código");
                        break;
                    case "DineroFecha":
                        clsCatalogoGeneral catEquipoFechaCompra = (clsCatalogoGeneral)e.SelectedItem;
                        // "DineroFecha" rows go to the "DineroFecha" case of AbrirEspecificoPage.
                        await AbrirEspecificoPage(catEquipoFechaCompra.EditableBool, catEquipoFechaCompra.Value, "DineroFecha");
                        break;
                    default:
                        // Any other key lands here. Rows flagged for authorization go through
                        // Autorizacion, with one callback that opens the page and one that pops
                        // the navigation stack.
                        clsCatalogoGeneral catalogoEquipo = (clsCatalogoGeneral)e.SelectedItem;
                        string url = catalogoEquipo.URL;
                        bool autoridadNecesaria = catalogoEquipo.AutorizarBool;

                        if (autoridadNecesaria)
                        {
                            await Autorizacion(() => AbrirEspecificoPage(catalogoEquipo.EditableBool, catalogoEquipo.Value, ((dynamic)e.SelectedItem).Key), () => Navigation.PopAsync(), url);

                        }
                        else
                        {
                            // Without authorization, a non-empty URL opens outside the app, and
                            // only a row with no URL falls through to the key-based page.
                            if (!string.IsNullOrEmpty(url))
                                Device.OpenUri(new Uri(url));
                            else
                            {
                                AbrirEspecificoPage(catalogoEquipo.EditableBool, catalogoEquipo.Value, ((dynamic)e.SelectedItem).Key);
                            }
                        }
                        break;
                }

            };
        }

        /// <summary>
        /// Método de los geolocalizadores, este método se encarga de abrir la página de los 
        /// </summary>
        async void OnTapped(object sender, EventArgs e)
        {
            try
            {
                await Application.Current.MainPage.Navigation.PushAsync(new GeolocalizadorPage(App.prmEquipoActual.MarkerMaps, "Marcadores", App.prmEquipoActual.Titulo + " - " + App.prmEquipoActual.Descripcion));

            }
            catch (Exception ex)
            {
                // If IniciarPropiedadesApp returns true, the handler waits one second and calls
                // itself again. The error alert appears only when that call returns false.
                if (IniciarPropiedadesApp())
                {
                    await Task.Delay(1000);
                    OnTapped(this, new EventArgs());
                    return;
                }

                await DisplayAlert("ERROR", "Ha ocurrido un error al momento de consultar el historial de geolocalización del equipo, " + ex.Message, "OK");
            }


        }


        /// <summary>
        /// Método de los geolocalizadores, este método se encarga de abrir la página de los 
        /// </summary>
        async void OnTappedEquipos(object sender, EventArgs e)
        {
            try
            {
                // Uses GeoMaps, the equipment position history, where OnTapped uses MarkerMaps
                // with the "Marcadores" title.
                await Application.Current.MainPage.Navigation.PushAsync(new GeolocalizadorPage(App.prmEquipoActual.GeoMaps, "Posiciones Equipo", App.prmEquipoActual.Titulo + " - " + App.prmEquipoActual.Descripcion));

            }
            catch (Exception ex)
            {
                if (IniciarPropiedadesApp())
                {
                    await Task.Delay(1000);
                    OnTappedEquipos(this, new EventArgs());
                    return;
                }

                await DisplayAlert("ERROR", "Ha ocurrido un error al momento de consultar el historial de geolocalización del equipo, " + ex.Message, "OK");
            }
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Returns true when the user is blocked, after showing the alert. For "Código" it returns
        /// false at once. For "DineroFecha" it returns false only when Codigo_Usuario is one of the
        /// three listed codes. Because &amp;&amp; binds tighter than ||, the last two code checks
        /// skip the key test, but the first clause already passes every key other than
        /// "DineroFecha".
        /// </summary>
        async Task<bool> OmitirPass(string Especifico)
        {
            if (Especifico != "DineroFecha" || (Especifico == "DineroFecha" && 
                App.prmUsuario.Codigo_Usuario == "USUARIO1" ||
                App.prmUsuario.Codigo_Usuario == "USUARIO2" || 
                App.prmUsuario.Codigo_Usuario == "USUARIO3"))
            {
               return false;
            }
           await DisplayAlert("ERROR","No estás autorizado(a) para ver esta información","OK");
           return true;
        }

        /// <summary>
        /// Este método se ejecuta cuando entra a ésta página, aquí inician
        /// a funcionar los diferentes repetidores y otros objetos de la página y se actualizan
        /// los datos con los respectivos comandos.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Waits briefly before filling the lists so the page can begin showing first.
            await Task.Delay(30);

            //INICIANDO PROPIEDADES
            repetidorEquipo.ItemsSource = App.prmCatPrincipalEquipo;
            repetidorInformacionEquipo.ItemsSource = App.prmCatInformacionEquipo;

            //CARGAR INFORMACIÓN DEL EQUIPO
            txtNombreEquipo.Text = App.prmEquipoActual.Titulo + " - " + App.prmEquipoActual.Descripcion;

            // With at least one image, the first one is shown large and all of them fill the
            // thumbnail grid. Otherwise the single ImagenEquipo address is loaded, and new Uri
            // throws if that string is null or not absolute.
            if (App.prmEquipoActual.Imagenes != null && App.prmEquipoActual.Imagenes.Count > 0)
            {
                imgEquipo.IsVisible = true;
                grdListaFotosEquipo.IsVisible = true;
                imgEquipo.Source = App.prmEquipoActual.Imagenes[0];
                repFotosEquipo.ItemsSource = App.prmEquipoActual.Imagenes;
            }
            else
                imgEquipo.Source = ImageSource.FromUri(new Uri(App.prmEquipoActual.ImagenEquipo));

            //INICIANDO ACCIONES CUANDO TOCA UNA DE LAS IMAGENES
            repFotosEquipo.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                // Tapping a thumbnail shows it as the main image and hides the thumbnail grid
                // again.
                var __item = (Xamarin.Forms.ImageSource)e.SelectedItem;
                imgEquipo.Source = __item;
                imgEquipo.IsVisible = true;
                grdListaFotosEquipo.IsVisible = false;
            };

            //AGREGANDO COMENTARIO SI HAY SERVICIOS A PROGRAMAR
            if (App.prmListadoEquipos.Where(w => w.Tipo.Contains("Mantenimiento Pendiente")).ToList().Count > 0)
            {
                //MOSTRANDO MENSAJE
                gridMensajeObservaciones.IsVisible = true;

                // Only entries whose Tipo contains "Mantenimiento Pendiente" are listed. When
                // there are none, the message grid keeps its current visibility and its old item
                // source.
                repEquipoObservaciones.ItemsSource = App.prmListadoEquipos.Where(w => w.Tipo.Contains("Mantenimiento Pendiente")).ToList();

            }

            //INICIANDO ACCIONES CUANDO TOCA UNA DE LAS OBSERVACIONES
            if (!observacionesSuscritas)
            {
            observacionesSuscritas = true;
            repEquipoObservaciones.ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                clsCatalogoGeneral observaciones = (clsCatalogoGeneral)e.SelectedItem;

                // Observation keys "1" to "5" each open a maintenance list or form. Any other key
                // does nothing.
                switch (observaciones.Key)
                {
                    case "1":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoPreventivoPage());
                        break;
                    case "2":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoServiciosPendientes(0));
                        break;
                    case "3":
                        Application.Current.MainPage.Navigation.PushAsync(new ListadoServiciosPendientes(0, true));
                        break;
                    case "4":
                        await Navigation.PushAsync(new ListadoServicioRealizadoPage());
                        break;
                    case "5":
                        // Key2 "menos5" or "igual5" opens the new-maintenance form with a
                        // ListadoServiciosPendientes(5, true) page as its first argument. Any
                        // other non-null Key2 passes this page instead, and a null Key2 opens
                        // nothing.
                        string array12 = observaciones.Key2;

                        if (array12 != null)
                        {
                            switch (array12)
                            {
                                case "menos5":
                                case "igual5":
                                    await Navigation.PushAsync(new NuevoMantenimientoPage(new ListadoServiciosPendientes(5, true), 0, App.prmEquipoActual.Id_Cat_Equipos.ToString()));
                                    break;
                                default:
                                    await Navigation.PushAsync(new NuevoMantenimientoPage(this, 0, App.prmEquipoActual.Id_Cat_Equipos.ToString()));
                                    break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            };
            }

        }

        /// <summary>
        /// Método para abrir la página del nombre del parámetro que se manda
        /// </summary>
        Task AbrirEspecificoPage(bool editable, string valor, string especifico)
        {
            // Returns the alert or navigation task so that awaiting callers wait for it to finish.
            // Nombre, Modelo, Descripción and Estado check the editable flag and show a "No
            // Editable" alert when it is false. The other keys ignore the flag, and an unknown key
            // shows an error.
            switch (especifico)
            {
                case "Nombre":
                    if (!editable)
                        return DisplayAlert("No Editable", "No puede actualizar el nombre, lo que aparece a un lado son datos, debe ser editar el equipo desde la web de ZalbeTro (WebAdmin)", "OK");

                    return Navigation.PushAsync(new NombreEquipoPage(valor));
                case "Modelo":
                    if (!editable)
                        return DisplayAlert("No Editable", "No puede actualizar el modelo, lo que aparece a un lado son datos, debe ser editar el equipo desde la web de ZalbeTro (WebAdmin)", "OK");

                    return Navigation.PushAsync(new ModeloEquipoPage(valor));
                case "Código":
                    return Navigation.PushAsync(new Especificaciones.EspecificacionesPrincipalPage(true));
                case "Descripción":
                    if (!editable)
                        return DisplayAlert("No Editable", "No puede actualizar la descripción, lo que aparece a un lado son datos, debe ser editar el equipo desde la web de ZalbeTro (WebAdmin)", "OK");

                    // Descripción reuses the name page, seeded with the row's current value.
                    return Navigation.PushAsync(new NombreEquipoPage(valor));
                case "Datos de Equipo":
                    return Navigation.PushAsync(new DatoGMaps(""));
                case "DineroFecha":
                    // Passes "DineroFecha" on, so the user check in OmitirPass runs before the
                    // dates page opens.
                    return AbrirDatosFechasPage(especifico);
                case "Estado":
                    if (!editable)
                        return DisplayAlert("No Editable", "No puede actualizar el estatus, lo que aparece a un lado son datos, debe ser editar el equipo desde la web de ZalbeTro (WebAdmin)", "OK");

                    return Navigation.PushAsync(new ModificarEstadoEquipo());
                default:
                    return DisplayAlert("ERROR", "No hay página asignada para ésta configuración", "OK");
            }

        }

        /// <summary>
        /// Método para abrir la página de fechas si el usuario está autorizado
        /// </summary>
        async Task AbrirDatosFechasPage(string especifico)
        {
            // A true result means the user was refused and already saw the alert, so no page is
            // pushed.
            if (await OmitirPass(especifico))
                return;

            await Navigation.PushAsync(new Especificaciones.DatosFechasPage());
        }

        public async Task Autorizacion(Func<Task> funcionPass, Func<Task> funcionCancelarPass, string url)
        {
        }

        /// <summary>
        /// Método para generar un reporte a partir de un nuevo servicio de preventivo.
        /// </summary>
        async void alSeleccionar(object sender, EventArgs e)
        {
        }

        #endregion

    }
}
