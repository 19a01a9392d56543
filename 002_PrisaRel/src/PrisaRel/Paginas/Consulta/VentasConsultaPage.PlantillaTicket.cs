/*
 * Builds, in code, the view for one sales-ticket cell of the page's list. LoadDataTemplate builds
 * a header with the customer, delivery-note type, ticket label and a "Ver" button, then a framed
 * row of column titles. Below those come a nested ListView of sale lines whose rows come from
 * CrearPlantillaVenta, a footer holding the ticket total, and a framed ticket number. These five
 * sections are stacked in one grid inside an outer Frame. CrearTitulo produces each of the four
 * column titles. Labels get their text only from bindings to the ticket item's properties, so the
 * cell stays empty until a ticket becomes its binding context, and the header button reaches the
 * page only through root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaRel.Paginas.Consulta
{

    public partial class VntasConsultasPage : ContentPage
    {
        #region CONTROL_LOCAL

        private bool _isLoading = false;      
        #endregion
        #region PLANTILLAS

        private sealed partial class TicketTemplate
        {
            /// <summary>
            /// The owning page, used only to subscribe the header button to BtnVer_Clicked; if it
            /// is null when LoadDataTemplate runs, creating that delegate throws a
            /// NullReferenceException.
            /// </summary>
            internal VntasConsultasPage root;

            /// <summary>
            /// Builds one ticket cell with five stacked rows: a header, column titles, the nested
            /// sale lines, the total, and the ticket number. Every binding path below resolves
            /// against the ticket bound to the cell.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Plain blue is used for header text, every frame border, the button border and
                // the background of the sale-lines list.
                Color azul = Color.FromRgb(31, 138, 202);
                // This shade is used only for the fixed "TICKET" caption.
                Color azulTicket = Color.FromRgb(16, 137, 222);
                // This dark blue is used for the four column titles and the "total:" caption.
                Color azulTitulo = Color.FromRgb(0, 61, 104);
                // Platform-dependent font sizes, resolved once per created cell.
                double pequena = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                // The micro size is shared by the total caption, the bound total and the ticket
                // number, so the footer text is smaller than the column titles.
                double micro = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

                //Encabezado: cliente, tipo de albarán, número de ticket y botón Ver
                Grid encabezadoGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(50) },
                        new ColumnDefinition { Width = new GridLength(50) }
                    }
                };

                // Among the header labels, this is the only one with a left indent of 5.
                Label lblCliente = new Label
                {
                    TextColor = azul,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.White
                };
                // The text comes from the item's cliente property.
                lblCliente.SetBinding(Label.TextProperty, "cliente");
                // The customer goes in row 0 and the delivery-note type in row 1 of the star
                // column. The two 50-unit columns hold the ticket label, its number and the
                // button.
                encabezadoGrid.Children.Add(lblCliente, 0, 0);

                // Sits under the customer in the same star column, using the header's second star
                // row.
                Label lblTipoAlbaran = new Label
                {
                    TextColor = azul,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    BackgroundColor = Color.White
                };
                // The text comes from the item's tipoAlbaran property.
                lblTipoAlbaran.SetBinding(Label.TextProperty, "tipoAlbaran");
                encabezadoGrid.Children.Add(lblTipoAlbaran, 0, 1);

                // Among the header labels, this is the only one with fixed text and no binding. It
                // captions the bound ticket value placed beneath it.
                Label lblTicket_2 = new Label
                {
                    StyleId = "lblTicket_2",
                    Text = "TICKET",
                    TextColor = azulTicket,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // Row 0 of the first 50-unit column.
                encabezadoGrid.Children.Add(lblTicket_2, 1, 0);

                Label lblTicket_1 = new Label
                {
                    StyleId = "lblTicket_1",
                    TextColor = azul,
                    FontSize = 15,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // The ticket value is shown directly below the "TICKET" caption in the same
                // 50-unit column.
                lblTicket_1.SetBinding(Label.TextProperty, "ticket");
                encabezadoGrid.Children.Add(lblTicket_1, 1, 1);

                // A 50 by 50 button fits the 50-unit column exactly. Spanning both header rows
                // gives it the full 50-unit height of the header row in ticketGrid.
                Button btnVer = new Button
                {
                    StyleId = "btnVer",
                    CornerRadius = 15,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    ImageSource = "editar.png",
                    BackgroundColor = Color.White,
                    BorderColor = azul,
                    BorderWidth = 2,
                    Text = "Ver"
                };
                // Handlers use the page instance through root, so root must be set before this
                // template is created.
                btnVer.Clicked += root.BtnVer_Clicked;
                // The right and bottom bounds are exclusive, so the button occupies column 2
                // across rows 0 and 1.
                encabezadoGrid.Children.Add(btnVer, 2, 3, 0, 2);

                //Títulos de las columnas de productos
                Grid titulosGrid = new Grid
                {
                    Margin = new Thickness(10, 0, 0, 10),
                    ColumnSpacing = 2,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(15) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(150) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // The title grid uses the same layout as the sale-line rows: one fixed 150-unit
                // column, then three star columns. Each title therefore heads the value in the
                // same position. Row height 15 holds one small-font line.
                titulosGrid.Children.Add(CrearTitulo("Producto", pequena, azulTitulo), 0, 0);
                titulosGrid.Children.Add(CrearTitulo("Precio", pequena, azulTitulo), 1, 0);
                titulosGrid.Children.Add(CrearTitulo("Cantidad", pequena, azulTitulo), 2, 0);
                titulosGrid.Children.Add(CrearTitulo("Total", pequena, azulTitulo), 3, 0);

                // The frame is centred and has zero padding, so it hugs the title grid instead of
                // stretching across the cell.
                Frame titulosFrame = new Frame
                {
                    BorderColor = azul,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    Content = titulosGrid
                };

                //Líneas de venta del ticket
                ListView ventasListView = new ListView
                {
                    StyleId = "ventasListView",
                    SeparatorColor = Color.White,
                    BackgroundColor = azul,
                    SeparatorVisibility = SeparatorVisibility.Default,
                    ItemTemplate = CrearPlantillaVenta()
                };
                // The ItemsSource path is relative to the ticket in this cell, not to the page's
                // ticket list.
                ventasListView.SetBinding(ListView.ItemsSourceProperty, "ventas");

                //Total del ticket
                Grid totalGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.Center,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // This is a fixed caption; only the value label next to it is bound.
                Label lblTotal = new Label
                {
                    Text = "total:",
                    TextColor = azulTitulo,
                    FontSize = micro,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // The caption goes in column 0 and the bound total in column 1. The frame below
                // limits the whole pair to a width of 80.
                Grid.SetColumn(lblTotal, 0);
                totalGrid.Children.Add(lblTotal);

                // Styled in gray like the ticket number, not blue like the header values.
                Label lblTotalTicker = new Label
                {
                    StyleId = "lblTotalTicker",
                    TextColor = Color.Gray,
                    FontSize = micro,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // The binding has no StringFormat, so the double total is shown as plain bound
                // text with no currency sign or fixed decimals.
                lblTotalTicker.SetBinding(Label.TextProperty, "total");
                Grid.SetColumn(lblTotalTicker, 1);
                totalGrid.Children.Add(lblTotalTicker);

                Frame totalFrame = new Frame
                {
                    BorderColor = azul,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 80,
                    CornerRadius = 10,
                    Padding = new Thickness(0),
                    Content = totalGrid
                };

                // The footer row height of 25 matches the 25-unit row that ticketGrid gives it.
                // The three star columns stay empty, and the total frame is the footer's only
                // child.
                Grid pieGrid = new Grid
                {
                    Margin = new Thickness(10, 0, 0, 10),
                    ColumnSpacing = 2,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(25) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = new GridLength(120) }
                    }
                };
                // The total frame sits in the fourth, 120-unit column, which pushes it to the
                // right of the footer.
                pieGrid.Children.Add(totalFrame, 3, 0);

                //Número de ticket
                Label lblTotalTicket = new Label
                {
                    StyleId = "lblTotalTicket",
                    TextColor = Color.Gray,
                    FontSize = micro,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // Bound to "nticket", which is a separate path from the "ticket" path used in the
                // header.
                lblTotalTicket.SetBinding(Label.TextProperty, "nticket");

                // The frame has a white background and a width of 50. It sits in the last 20-unit
                // row of ticketGrid, centred under the rest of the ticket.
                Frame nticketFrame = new Frame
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

                // Fixed rows take 50 + 50 + 25 + 20 = 145 units. The star row for the sale lines
                // gets whatever height the cell has left.
                Grid ticketGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(50) },
                        new RowDefinition { Height = new GridLength(50) },
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = new GridLength(25) },
                        new RowDefinition { Height = new GridLength(20) }
                    }
                };
                // Sections go in column 0, at row indexes 0 to 4, matching the row definitions
                // from top to bottom. A new section needs its own RowDefinition and index here.
                ticketGrid.Children.Add(encabezadoGrid, 0, 0);
                ticketGrid.Children.Add(titulosFrame, 0, 1);
                ticketGrid.Children.Add(ventasListView, 0, 2);
                ticketGrid.Children.Add(pieGrid, 0, 3);
                ticketGrid.Children.Add(nticketFrame, 0, 4);

                // The WhiteSmoke frame is the cell's root view and has zero padding and square
                // corners. The caller receives this Frame directly, without a ViewCell wrapper.
                return new Frame
                {
                    BackgroundColor = Color.WhiteSmoke,
                    CornerRadius = 0,
                    Padding = new Thickness(0),
                    HasShadow = false,
                    Content = ticketGrid
                };
            }

            /// <summary>
            /// Wraps one label in a single star column so that it fills its title cell and aligns
            /// to the start.
            /// </summary>
            private static Grid CrearTitulo(string texto, double tamano, Color color)
            {
                // Each call builds a new grid and label, because a view can have only one parent.
                // The four title cells therefore can't share one instance.
                Grid columnaGrid = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                // Size and colour come from the caller, so every title uses whatever
                // LoadDataTemplate passes, here the small named size and the dark title blue.
                Label lblTitulo = new Label
                {
                    Text = texto,
                    TextColor = color,
                    FontSize = tamano,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 0, 0, 0)
                };
                Grid.SetColumn(lblTitulo, 0);
                columnaGrid.Children.Add(lblTitulo);

                return columnaGrid;
            }
        }

        #endregion
    }
}
