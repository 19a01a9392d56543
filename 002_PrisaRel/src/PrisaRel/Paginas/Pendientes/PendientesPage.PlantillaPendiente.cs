/*
 * Builds, in code, the card shown for one pending ticket of PendientesPage: an eight-row outer
 * Grid holding the operation type, a client, date and ticket block with a view button, a status
 * frame with a print button, a column header, a list of sold lines, the total, a charge button and
 * the ticket number. The method creates no data; every field is filled by a binding resolved
 * against the card's BindingContext, and the detail list's rows come from CreateSaleItemTemplate.
 * Clicks go to the page's BtnVer_Clicked, btnImprimir_Clicked and BtnCobrar_Clicked handlers. Each
 * call returns a new view tree, so one result cannot serve two cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Pendientes
{
    public partial class PendientesPage : ContentPage
    {


        /// <summary>
        /// Builds the card template for one pending sale. Bindings rely on the item exposing
        /// tipoOperacion, cliente, fecha, ticket, estado, ventas, total and nticket. A missing
        /// property leaves the field blank and raises no error.
        /// </summary>
        private View CrearPlantillaPendiente()
        {
            // The three colours are locals, so each call builds its own values; celeste is the
            // same hex as the circle in the PedidosPage product cell.
            Color azul = Color.FromHex("#1089DE");
            Color celeste = Color.FromHex("#1F8ACA");
            Color azulOscuro = Color.FromHex("#003D68");

            // RowSpacing 0 lets the eight rows touch. The fixed rows add up to 20 + 50 + 50 + 50 +
            // 25 + 50 + 20 = 265, so a card given 400 of height leaves 135 for the star row of the
            // detail list.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.StartAndExpand,
                RowSpacing = 0
            };
            // The row heights must keep the order of the sections added below: operation type,
            // client block, status, header, detail list, total, charge button and ticket number.
            // The star row gives the detail list the remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = 25 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });

            // Tipo de operación
            var lblTipoOperacion = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The path is resolved against the BindingContext the label inherits from the card, so
            // the Frame built next needs no binding of its own.
            lblTipoOperacion.SetBinding(Label.TextProperty, "tipoOperacion");
            // Padding 0 lets the centred label use the whole inside of the rounded, bordered
            // frame.
            var frameTipoOperacion = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 45,
                WidthRequest = 200,
                CornerRadius = 20,
                BorderColor = azul,
                Padding = new Thickness(0),
                Content = lblTipoOperacion
            };
            // Grid.Children.Add takes column first, then row, so (0, 0) is column 0, row 0. The
            // outer grid declares no columns, so every section sits in its single column.
            grid.Children.Add(frameTipoOperacion, 0, 0);

            // Cliente, fecha y ticket
            var gridCliente = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0
            };
            // The two star rows split the 50-high outer row into two lines of about 25. Columns 1
            // and 2 are fixed at 50 for the ticket caption and the view button, and column 0 takes
            // the rest for the client and date.
            gridCliente.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridCliente.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });
            gridCliente.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            var lblCliente = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.White
            };
            lblCliente.SetBinding(Label.TextProperty, "cliente");
            // The arguments are column then row: the client is at column 0, row 0, and the date
            // below it is at column 0, row 1.
            gridCliente.Children.Add(lblCliente, 0, 0);

            var lblFecha = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0),
                BackgroundColor = Color.White
            };
            // With no StringFormat or converter, a bound value such as a DateTimeOffset is shown
            // through its own ToString, so the text follows the device culture.
            lblFecha.SetBinding(Label.TextProperty, "fecha");
            gridCliente.Children.Add(lblFecha, 0, 1);

            var lblTicket_2 = new Label
            {
                Text = "TICKET",
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // Fixed caption in column 1, row 0, above the bound ticket value in column 1, row 1.
            gridCliente.Children.Add(lblTicket_2, 1, 0);

            var lblTicket_1 = new Label
            {
                TextColor = celeste,
                FontSize = 15,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            lblTicket_1.SetBinding(Label.TextProperty, "ticket");
            gridCliente.Children.Add(lblTicket_1, 1, 1);

            // The button carries both an image and the text "Ver" inside a 50 by 50 square that
            // matches column 2's width.
            var btnVer = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                ImageSource = "editar.png",
                BackgroundColor = Color.White,
                BorderColor = celeste,
                TextColor = celeste,
                BorderWidth = 2,
                Text = "Ver"
            };
            // BtnVer_Clicked opens the note at the carousel's position; the button carries no
            // parameter.
            btnVer.Clicked += BtnVer_Clicked;
            // Placed in column 2, row 0; the row span set below extends it down into row 1.
            gridCliente.Children.Add(btnVer, 2, 0);
            // The view button spans both client rows so it stays square next to the two text
            // lines.
            Grid.SetRowSpan(btnVer, 2);

            // The whole client block goes into outer row 1, which is 50 high.
            grid.Children.Add(gridCliente, 0, 1);

            // Estado e impresión
            var gridEstado = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0
            };
            // The status frame takes the star column, and the print button gets a fixed 50-wide
            // column, the same as the view button above it.
            gridEstado.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridEstado.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            var lblEstado = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = azul,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The status text binds to "estado" and is centred in a frame 50 high, matching row
            // 2's height.
            lblEstado.SetBinding(Label.TextProperty, "estado");
            var frameEstado = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 400,
                CornerRadius = 20,
                BorderColor = azul,
                Padding = new Thickness(0),
                Content = lblEstado
            };
            gridEstado.Children.Add(frameEstado, 0, 0);

            var btnImprimir = new Button
            {
                CornerRadius = 15,
                HeightRequest = 50,
                WidthRequest = 50,
                ImageSource = "impresora.png",
                BackgroundColor = Color.White,
                BorderColor = celeste,
                TextColor = celeste,
                BorderWidth = 2,
                Text = "I"
            };
            // The button inherits the card's BindingContext, so the handler can reach the ticket
            // through the sender's BindingContext.
            btnImprimir.Clicked += btnImprimir_Clicked;
            gridEstado.Children.Add(btnImprimir, 1, 0);

            grid.Children.Add(gridEstado, 0, 2);

            // Cabecera del detalle
            var gridCabecera = new Grid
            {
                Margin = new Thickness(10, 0, 0, 10),
                ColumnSpacing = 2
            };
            // The header has one 15-high row, a 150-wide product column and three equal star
            // columns, with 2 of spacing between them.
            gridCabecera.RowDefinitions.Add(new RowDefinition { Height = 15 });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = 150 });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCabecera.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The header titles fill columns 0 to 3 in order. The first column is fixed at 150
            // wide and the others share the rest.
            string[] titulos = { "Producto", "Precio", "Cantidad", "Total" };
            // Each title is wrapped in its own one-column grid and placed at column i, row 0; for
            // example "Cantidad", at i = 2, lands in column 2.
            for (int i = 0; i < titulos.Length; i++)
            {
                var celda = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    ColumnSpacing = 0
                };
                celda.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                celda.Children.Add(new Label
                {
                    Text = titulos[i],
                    TextColor = azulOscuro,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0)
                }, 0, 0);
                gridCabecera.Children.Add(celda, i, 0);
            }

            // The frame has no size request and is centred, so it is sized around the header grid
            // instead of filling row 3.
            var frameCabecera = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridCabecera
            };
            grid.Children.Add(frameCabecera, 0, 3);

            // Detalle de la venta
            var ventasListView = new ListView
            {
                SeparatorColor = Color.White,
                BackgroundColor = azul,
                SeparatorVisibility = SeparatorVisibility.Default,
                ItemTemplate = CreateSaleItemTemplate()
            };
            // The list's rows come from the item's "ventas" collection, each drawn by
            // CreateSaleItemTemplate; a null or empty collection shows no rows, and the list still
            // takes the star row.
            ventasListView.SetBinding(ListView.ItemsSourceProperty, "ventas");
            grid.Children.Add(ventasListView, 0, 4);

            // Total
            var gridTotal = new Grid
            {
                Margin = new Thickness(10, 0, 0, 10),
                ColumnSpacing = 2
            };
            // Columns 0 to 2 are empty star columns that push the 120-wide column 3, which holds
            // the total, to the right edge.
            gridTotal.RowDefinitions.Add(new RowDefinition { Height = 25 });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTotal.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });

            // Two equal columns hold the "total:" caption and the bound amount, and the grid is
            // centred inside its frame.
            var gridMonto = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };
            gridMonto.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridMonto.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            gridMonto.Children.Add(new Label
            {
                Text = "total:",
                TextColor = azulOscuro,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            }, 0, 0);

            // This local label hides the page field of the same name inside the template. Only the
            // binding below sets its text.
            var lblTotalTicker = new Label
            {
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // The amount is shown with no StringFormat, so it is the value's own ToString in the
            // current culture, with no currency symbol added.
            lblTotalTicker.SetBinding(Label.TextProperty, "total");
            gridMonto.Children.Add(lblTotalTicker, 1, 0);

            var frameTotal = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 80,
                CornerRadius = 10,
                Padding = new Thickness(0),
                Content = gridMonto
            };
            // Column 3, row 0: the frame is 80 wide, centred in the 120-wide column.
            gridTotal.Children.Add(frameTotal, 3, 0);

            // The total strip occupies outer row 5, which is 25 high.
            grid.Children.Add(gridTotal, 0, 5);

            // Cobro
            var btnCobrar = new Button
            {
                CornerRadius = 15,
                Text = "Cobrar",
                BackgroundColor = Color.White,
                BorderColor = azul,
                BorderWidth = 2
            };
            // As with the other buttons, the charge handler gets the card's item through the
            // sender's BindingContext.
            btnCobrar.Clicked += BtnCobrar_Clicked;
            // The button sets no HorizontalOptions, so it keeps the default Fill and stretches
            // across the card in row 6, which is 50 high.
            grid.Children.Add(btnCobrar, 0, 6);

            // Número de ticket
            var lblTotalTicket = new Label
            {
                TextColor = Color.Gray,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };
            // "nticket" is a separate property from the "ticket" shown in the client block, so the
            // two can show different values.
            lblTotalTicket.SetBinding(Label.TextProperty, "nticket");
            var frameTicket = new Frame
            {
                BorderColor = azul,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                CornerRadius = 10,
                Padding = new Thickness(0),
                WidthRequest = 50,
                Content = lblTotalTicket
            };
            // The ticket number goes in the last row, which is 20 high.
            grid.Children.Add(frameTicket, 0, 7);

            // The white frame with CornerRadius 0 and Padding 0 lets the grid reach the card's
            // square edges. The method returns a plain View rather than a DataTemplate, so the
            // caller decides how the card is reused.
            return new Frame
            {
                BackgroundColor = Color.White,
                CornerRadius = 0,
                Padding = new Thickness(0),
                HasShadow = false,
                Content = grid
            };
        }

    }
}
