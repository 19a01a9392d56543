/*
 * Builds a popup that lists sales grouped by ticket. The constructor walks the given list and, for
 * each entry, appends three kinds of views to the Ventas layout: a white header grid holding the
 * ticket and date, one blue grid per sale line holding product, quantity and total, and then an
 * empty white horizontal layout. Every view is created in code after InitializeComponent. The
 * lifecycle and animation overrides pass straight through to PopupPage, and the accept handler
 * closes the popup by popping the popup navigation stack.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Clientes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpInfoVentas : PopupPage
    {
        public class Item
        {
            public string tipo { get; set; }
        }
        /// <summary>
        /// Each element of datosVentas adds a header grid, one grid per entry in its ventas list,
        /// and a trailing layout. For example, two tickets with 3 and 1 sales add 5 and 3 children,
        /// 8 in all. An empty list adds nothing, and a null list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public PopUpInfoVentas(List<PrisaRel.Paginas.Clientes.Item> datosVentas)
        {
            // Index kept in step with the foreach, so datosVentas[indiceVenta] is always the same
            // element as item. It must be incremented exactly once per pass, at the end of the
            // loop body.
            Int32 indiceVenta = 0;
            // This must run before the loop, because it creates the XAML-named Ventas layout that
            // the loop appends to.
            InitializeComponent();
            foreach (PrisaRel.Paginas.Clientes.Item item in datosVentas)
            {
                // This layout is never given children; it is added after the ticket's sale rows
                // and closes each ticket's block in Ventas.
                StackLayout stackLayoutHorizontalTicket = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.White
                };
                // The grid has a single row and three columns: 100 units for the ticket, a
                // star-sized middle, and 100 units for the date.
                Grid grid = new Grid()
                {
                    RowDefinitions = {

                        new RowDefinition{},

                     },
                    ColumnDefinitions =
                            {
                                new ColumnDefinition {Width=100 },
                                new ColumnDefinition {},
                                new ColumnDefinition {Width=100 }
                            },
                    BackgroundColor = Color.White,

                };
                // The text is read through indiceVenta rather than item, which works only while
                // the index stays in step with the loop.
                Label lblventa = new Label()
                {
                    Text = (datosVentas[indiceVenta].ticket),
                    BackgroundColor = Color.White,
                    TextColor = Color.FromHex("#1f8aca"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0, 0, 0),
                };
                Label lblfecha = new Label()
                {
                    Text = (datosVentas[indiceVenta].fecha),
                    BackgroundColor = Color.White,
                    TextColor = Color.FromHex("#1f8aca"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 10, 0),
                };
                grid.BackgroundColor = Color.White;
                // The labels go in columns 0 and 2 and the middle column stays empty, so the
                // ticket and date sit at opposite edges.
                grid.Children.Add(lblventa, 0, 0);
                grid.Children.Add(lblfecha, 2, 0);
                Ventas.Children.Add(grid);
                // A null ventas list on any entry throws here, and an empty one leaves the header
                // directly followed by the trailing layout.
                foreach (ItemVentaConsulta venta in datosVentas[indiceVenta].ventas)
                {
                    // The product column takes the remaining width, while quantity gets 40 units
                    // and total gets 60, matching the order in which the three labels are placed
                    // below.
                    Grid grid2 = new Grid
                    {
                        RowDefinitions =
                        {
                            new RowDefinition { }
                        },

                        ColumnDefinitions =
                        {
                            new ColumnDefinition {},
                            new ColumnDefinition {Width=40 },
                            new ColumnDefinition {Width=60 },

                        },
                        BackgroundColor = Color.FromHex("#1f8aca"),




                    };


                    // All three sale labels are right-aligned with a 10-unit right margin, so each
                    // value ends just short of its column's edge.
                    Label lblproducto = new Label()
                    {
                        Text = (venta.VentaProducto),
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0),
                    };
                    Label lblcantidad = new Label()
                    {
                        Text = (venta.VentaCantidad),
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0),
                    };
                    Label lbltotal = new Label()
                    {
                        Text = (venta.VentaTotal),
                        BackgroundColor = Color.FromHex("#1f8aca"),
                        TextColor = Color.White,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        Margin = new Thickness(0, 0, 10, 0)
                    };
                    grid2.BackgroundColor = Color.FromHex("#1f8aca");
                    grid2.Children.Add(lblproducto, 0, 0);
                    grid2.Children.Add(lblcantidad, 1, 0);
                    grid2.Children.Add(lbltotal, 2, 0);
                    // Rows are appended in the order of the ventas list, directly under this
                    // ticket's header and before its trailing layout.
                    Ventas.Children.Add(grid2);
                }
                Ventas.Children.Add(stackLayoutHorizontalTicket);
                indiceVenta += 1;
            }

        }
        /// <summary>
        /// This and the following overrides add nothing to PopupPage; they only call or return the
        /// base member.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
        }

        protected override void OnDisappearingAnimationBegin()
        {
            base.OnDisappearingAnimationBegin();
        }

        protected override void OnDisappearingAnimationEnd()
        {
            base.OnDisappearingAnimationEnd();
        }

        protected override Task OnAppearingAnimationBeginAsync()
        {
            return base.OnAppearingAnimationBeginAsync();
        }

        protected override Task OnAppearingAnimationEndAsync()
        {
            return base.OnAppearingAnimationEndAsync();
        }

        protected override Task OnDisappearingAnimationBeginAsync()
        {
            return base.OnDisappearingAnimationBeginAsync();
        }

        protected override Task OnDisappearingAnimationEndAsync()
        {
            return base.OnDisappearingAnimationEndAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return base.OnBackButtonPressed();
        }

        // Invoked when background is clicked
        protected override bool OnBackgroundClicked()
        {
            // Returning the base result keeps the library's default handling of a tap outside the
            // popup.
            return base.OnBackgroundClicked();
        }

        /// <summary>
        /// Pops the topmost popup, with true requesting animation; as an async void event handler,
        /// any exception from PopAsync is not returned to a caller.
        /// </summary>
        private async void AceptarButton_Clicked(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
