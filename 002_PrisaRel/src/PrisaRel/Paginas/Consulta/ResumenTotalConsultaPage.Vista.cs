/*
 * Builds the summary page entirely in code and fills its header from the logged-in user.
 * InitializeComponent creates a blue header with logo, worker name, vehicle and work date; a date
 * picker whose search button is wired to BtnFinger_Clicked; and a framed list of amount rows
 * closing with "Total a entregar". All of this sits in a scroll view under the header. The
 * constructor must call InitializeComponent before it touches any field, since each control is
 * created there.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Acr.UserDialogs;

namespace PrisaRel.Paginas.Consulta {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResumenTotalConsultaPage : ContentPage {
        /// <summary>
        /// These control fields stay null until InitializeComponent assigns them, so anything
        /// reading them must run after the constructor's first step.
        /// </summary>
        private Label empleadoLabel;
        private Label numVehiculoLabel;
        private Label fechaTrabajoLabel;
        /// <summary>
        /// BtnFinger_Clicked compares this picker's Date with fechaBusqueda to decide whether to
        /// reload.
        /// </summary>
        private DatePicker EntryFecha;
        private Button btnFinger;
        private Label lblTotalGasto;
        private Label lblTotalCobrado;
        private Label lblTotalPendiente;
        private Label lblTotalVales;
        private Label lblTotalPendientesCobrados;
        private Label lblTotalCobradoDevolucion;
        private Label lblTotalPendienteDevolucion;
        private Label lblTotalValesDevolucion;
        private Label lblTotalPendientesCobradosDevolucion;
        private Label lblTotalComisiones;
        private Label lblTotal;
        /// <summary>
        /// Empty container placed after the summary frame, inside the scroll view.
        /// </summary>
        private StackLayout stack;

		public ResumenTotalConsultaPage () {
			InitializeComponent ();
            // Needs LoginPage.usuario to be set already, so the page can only be built after
            // login.
            empleadoLabel.Text = LoginPage.usuario.Nombre;
            // Day and month are two digits and the year four, separated by dashes.
            fechaTrabajoLabel.Text = LoginPage.usuario.FechaTrabajo.ToString("dd-MM-yyyy");
            numVehiculoLabel.Text = LoginPage.usuario.Almacen;
            // Set here because EntryFecha only exists once InitializeComponent has built it.
            EntryFecha.StyleId = "EntFecconResumen";
            // A subclass constructor runs after this one, which is how ResumenConsultaPage
            // replaces this title with its own.
            Title = "ZalbeTro - Resumen Total.";
		}

        /// <summary>
        /// Builds the whole page in code. The amount labels created here are the ones CargarDiaSel
        /// and ObtenerEmpleado later overwrite.
        /// </summary>
        private void InitializeComponent()
        {
            Color azul = Color.FromHex("#1F8ACA");
            Color azulClaro = Color.FromHex("#1089DE");

            // Cabecera con el logo, el empleado, el vehículo y la fecha de trabajo
            empleadoLabel = new Label { Text = "Empleado", TextColor = Color.White, FontSize = 14 };
            numVehiculoLabel = new Label { Text = "vehículo", TextColor = Color.Yellow, FontSize = 14, Margin = new Thickness(0) };
            fechaTrabajoLabel = new Label { Text = "fecha", TextColor = Color.Yellow, FontSize = 14 };

            var botonLogo = new Button
            {
                Margin = new Thickness(0, 20, 0, 0),
                CornerRadius = 20,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = Color.White,
                ImageSource = "eldarix_icono.png ",
                BorderWidth = 0
            };

            var stackEmpleado = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 2, 0, 0),
                Spacing = 3
            };
            stackEmpleado.Children.Add(empleadoLabel);

            var gridTitulo = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
            };
            gridTitulo.Children.Add(new Label { Text = "Resumenes totales", TextColor = Color.White, FontSize = 20, Margin = new Thickness(0) }, 0, 0);

            var gridVehiculo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            gridVehiculo.Children.Add(new Label { Text = "Vehículo", TextColor = Color.White, FontSize = 14, Margin = new Thickness(0) }, 0, 0);
            gridVehiculo.Children.Add(numVehiculoLabel, 1, 0);

            var gridFechaTrabajo = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            gridFechaTrabajo.Children.Add(new Label { Text = "Fecha trabajo:", TextColor = Color.White, FontSize = 14 }, 0, 0);
            gridFechaTrabajo.Children.Add(fechaTrabajoLabel, 1, 0);

            var gridDatos = new Grid
            {
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridDatos.Children.Add(gridTitulo, 0, 0);
            gridDatos.Children.Add(gridVehiculo, 0, 1);
            gridDatos.Children.Add(gridFechaTrabajo, 0, 2);

            var gridCabecera = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 20,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            gridCabecera.Children.Add(botonLogo, 0, 0);
            gridCabecera.Children.Add(stackEmpleado, 0, 1);
            gridCabecera.Children.Add(gridDatos, 1, 0);
            Grid.SetRowSpan(gridDatos, 2);

            var frameCabecera = new Frame
            {
                Margin = new Thickness(0),
                CornerRadius = 0,
                HasShadow = false,
                BackgroundColor = azul,
                Padding = new Thickness(10),
                Content = gridCabecera
            };

            var gridSuperior = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                BackgroundColor = azul,
                Padding = new Thickness(10, 0, 0, 10),
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            gridSuperior.Children.Add(frameCabecera, 0, 0);

            // Selección de la fecha de consulta
            EntryFecha = new DatePicker
            {
                FontSize = 18,
                TextColor = Color.White,
                WidthRequest = 150,
                BackgroundColor = azul,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0)
            };

            btnFinger = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = Color.White,
                BorderColor = azul,
                ImageSource = "Lupa.png",
                BorderWidth = 2
            };
            btnFinger.Clicked += BtnFinger_Clicked;

            var gridConsulta = new Grid
            {
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                Padding = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.Transparent,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(120) },
                    new ColumnDefinition { Width = new GridLength(50) }
                }
            };
            gridConsulta.Children.Add(new Label
            {
                Text = "Fecha de consulta:",
                TextColor = Color.White,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                BackgroundColor = azul
            }, 0, 0);
            gridConsulta.Children.Add(EntryFecha, 1, 0);
            gridConsulta.Children.Add(btnFinger, 2, 0);

            var frameConsulta = new Frame
            {
                BackgroundColor = azulClaro,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridConsulta
            };

            // Resumen de importes
            Thickness margenImporte = new Thickness(0, 0, 50, 0);
            lblTotalGasto = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalCobrado = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalPendiente = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalVales = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalPendientesCobrados = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalCobradoDevolucion = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalPendienteDevolucion = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalValesDevolucion = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalPendientesCobradosDevolucion = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotalComisiones = CrearEtiquetaImporte(NamedSize.Small, margenImporte);
            lblTotal = CrearEtiquetaImporte(NamedSize.Medium, new Thickness(0, 0, 50, 20));

            var stackResumen = new StackLayout { Orientation = StackOrientation.Vertical };
            stackResumen.Children.Add(new Label
            {
                Text = "Resumen total",
                TextColor = azul,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0)
            });
            stackResumen.Children.Add(CrearFilaResumen("Total gastos:", lblTotalGasto, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Albaranes cobrados:", lblTotalCobrado, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Albaranes pendientes:", lblTotalPendiente, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Albaranes vales:", lblTotalVales, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Alb. pendientes cobrados:", lblTotalPendientesCobrados, GridLength.Auto, azul));
            stackResumen.Children.Add(CrearFilaResumen("Dev. Abonadas:", lblTotalCobradoDevolucion, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Dev. pdte:", lblTotalPendienteDevolucion, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Dev. vales:", lblTotalValesDevolucion, GridLength.Star, azul));
            stackResumen.Children.Add(CrearFilaResumen("Dev. pdte. Abonada:", lblTotalPendientesCobradosDevolucion, GridLength.Auto, azul));
            stackResumen.Children.Add(CrearFilaResumen("Comisiones:", lblTotalComisiones, GridLength.Star, azul));
            stackResumen.Children.Add(new Label
            {
                Text = "------------------------------",
                TextColor = azul,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(50, 0, 30, 0)
            });

            var gridTotal = new Grid
            {
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            gridTotal.Children.Add(new Label
            {
                Text = "Total a entregar:",
                TextColor = azul,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(50, 0, 0, 20)
            }, 0, 0);
            gridTotal.Children.Add(lblTotal, 1, 0);
            stackResumen.Children.Add(gridTotal);

            var frameResumen = new Frame
            {
                BorderColor = azulClaro,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Margin = new Thickness(10),
                Content = stackResumen
            };

            stack = new StackLayout();

            var stackContenido = new StackLayout();
            stackContenido.Children.Add(frameConsulta);
            stackContenido.Children.Add(frameResumen);
            stackContenido.Children.Add(stack);

            var scroll = new ScrollView { Content = stackContenido };

            var stackPrincipal = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                BackgroundColor = azul
            };
            stackPrincipal.Children.Add(gridSuperior);
            stackPrincipal.Children.Add(scroll);

            Title = "ZalbeTro - Resumen Total.";
            Content = stackPrincipal;
        }

        /// <summary>
        /// Every amount label starts at "0€", the same value ObtenerEmpleado writes back when no
        /// employee is found.
        /// </summary>
        private static Label CrearEtiquetaImporte(NamedSize tamano, Thickness margen)
        {
            // Gray text aligned right and bottom, so amounts line up with their captions.
            return new Label
            {
                Text = "0€",
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(tamano, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.End,
                Margin = margen
            };
        }

        /// <summary>
        /// One summary row, with the caption in the first column and the amount label in a star
        /// column to its right. Auto caption width is passed for the longer captions so they are
        /// not cut.
        /// </summary>
        private static Grid CrearFilaResumen(string texto, Label valor, GridLength anchoTexto, Color color)
        {
            // The caption column width comes from the caller, and the amount takes the remaining
            // space.
            var fila = new Grid
            {
                Margin = new Thickness(0),
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = anchoTexto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The 20-unit left margin indents each caption from the frame's edge.
            fila.Children.Add(new Label
            {
                Text = texto,
                TextColor = color,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(20, 0, 0, 0)
            }, 0, 0);
            // The given label is added to this row, so each amount label can belong to only one
            // row.
            fila.Children.Add(valor, 1, 0);
            // The caller adds the finished row to stackResumen in display order.
            return fila;
        }
    }
}
