/*
 * Rebuilds the page's summary for the date held in fechaBusqueda: it clears the card container,
 * requests the summary, and on an OK response parses the JSON body into one record per worker.
 * Each record with a nonzero amount among nine tracked totals becomes a bordered card that lists
 * those amounts, its commission and a computed amount to hand over. The card's rounded figures are
 * also added into page-wide running sums. After the loop, those sums fill the page's fixed header
 * labels. Any other status code leaves the container empty and sets every header to zero. The
 * method depends on the page members stack, datos, fechaBusqueda and the named header labels
 * before it runs.
 */
using System;
using System.Linq;
using PrisaRel.ResumenConsulta;
using Xamarin.Forms;
using System.Net;

namespace PrisaRel.Paginas.Consulta
{
    /// <summary>
    /// Pgina de la vista ResumenTotalConsuultaPage
    /// </summary>
	public partial class ResumenTotalConsultaPage : ContentPage
	{ 
        /// <summary>
        /// Refresca todos los datos de la pgina
        /// </summary>
        private void refreshPage() 
        {
            // Running sums for the page header, one per amount a card shows. They start at zero,
            // so an empty list, or a list whose records are all skipped, leaves every header
            // showing "0€".
            decimal _totalGasto = 0;
            decimal _totalCobrado = 0;
            decimal _totalPendiente = 0;
            decimal _totalValeCobrado = 0;
            decimal _totalPendienteCobrado = 0;
            decimal _devolucionCobrada = 0;
            decimal _devolucionPendiente = 0;
            decimal _devolucionValeCobrado = 0;
            decimal _devolucionPendienteCobrado = 0;
            decimal _totalComisiones = 0;
            // Collects each card's amount to hand over, already rounded, using the same formula as
            // the card's own total row.
            decimal _total = 0;

            // Cards from any previous refresh are removed before the request. Repeated calls
            // therefore do not pile up duplicate cards, and after a failed request the container
            // stays empty.
            stack.Children.Clear();
            // fechaBusqueda is read at call time, so it must hold the wanted date before this
            // method runs.
            var respuesta = peticionResumen(fechaBusqueda);
            // Only an exact OK status leads to parsing. Every other code, including other 2xx
            // success codes, goes to the branch that zeroes the headers.
            if (respuesta.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Result blocks the calling thread until the whole body has been read as a string.
                // A failure while reading surfaces here as an exception wrapped in an
                // AggregateException.
                var ContentString = respuesta.Content.ReadAsStringAsync().Result;
                // The parsed records replace the page's datos list, and ToList materialises them
                // once. In the non-OK branch datos is not assigned, so it keeps whatever it held
                // before.
                datos = ResumenConsultaModel.FromJsonList(ContentString).ToList();
                // Records are handled in list order, which is also the order in which their cards
                // are appended to stack.
                foreach (var item in datos)
                {
                    // A record gets a card only if at least one of these nine amounts is nonzero;
                    // negative values count as nonzero. totalComision is not part of this test. A
                    // record whose only nonzero amount is its commission gets no card, and that
                    // commission is not added to the header sum either, because all accumulation
                    // happens inside this block.
                    if (item.totalGastos != 0
                        || item.totalCobrados != 0
                        || item.totalPendientes != 0
                        || item.totalVales != 0
                        || item.totalPendientesCobrados != 0
                        || item.totalCobradosDevolucion != 0
                        || item.totalPendientesDevolucion != 0
                        || item.totalValesDevolucion != 0
                        || item.totalPendientesCobradosDevolucion != 0
                        )
                    {
                        // The card's ClassId is built from the worker id, so id 7 gives "Frame7".
                        // Two records with the same idTrabajador would produce two cards with the
                        // same ClassId. The border uses the same blue as the worker title.
                        Frame f = new Frame
                        {
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Margin = 10,
                            CornerRadius = 10,
                            HasShadow = false,
                            BorderColor = Color.FromHex("#1089DE"),
                            ClassId = "Frame" + item.idTrabajador.ToString(),
                            Padding = 0
                        };

                        #region ContenidoFrame
                        // Vertical list that becomes the frame's only content. It holds the title,
                        // ten amount rows, a separator line and the total row, 13 children in all.
                        StackLayout sLayout = new StackLayout();

                        // Title text concatenates item.nombre. A null name is treated as empty by
                        // string concatenation, leaving just the fixed prefix.
                        Label lblTrabajador = new Label
                        {
                            Text = "Resumen total de " + item.nombre,
                            TextColor = Color.FromHex("#1089DE"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = 0
                        };

                        // Every amount row repeats this pattern: a grid with two equal star-width
                        // columns. The caption goes in column 0, indented 20 from the left, and
                        // the value goes in column 1, right-aligned 50 in from the right edge. A
                        // layout change to one row must be copied into each of the others.
                        Grid tGastos = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lblGasto = new Label
                        {
                            Text = "Total gastos:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        // Values use Decimal.Round with its default midpoint rule, which rounds to
                        // the nearest even digit, so 2.345 becomes 2.34 and 2.355 becomes 2.36.
                        // The result is joined to the euro sign through the decimal's default
                        // string form. The decimal separator therefore follows the current
                        // culture, and Round adds no trailing zeros, so the digits shown depend on
                        // the value's own scale.
                        Label vGasto = new Label
                        {
                            Text = Decimal.Round(item.totalGastos, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        // Children.Add(view, column, row) places the view in the given cell.
                        // Captions go to column 0 and values to column 1 of the grid's single row.
                        tGastos.Children.Add(lblGasto, 0, 0);
                        tGastos.Children.Add(vGasto, 1, 0);

                        // Row for totalCobrados. This amount is added to the card's amount to hand
                        // over and to the page total.
                        Grid pCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }

                        };
                        Label lblCobrados = new Label
                        {
                            Text = "Albaranes cobrados:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalCobrados, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        pCobrados.Children.Add(lblCobrados, 0, 0);
                        pCobrados.Children.Add(vCobrado, 1, 0);

                        // Row for totalPendientes. It is displayed and summed into its header
                        // label, but it is part of neither total to hand over.
                        Grid pPendientes = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lblPendientes = new Label
                        {
                            Text = "Albaranes pdte:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vPendiente = new Label
                        {
                            Text = Decimal.Round(item.totalPendientes, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        pPendientes.Children.Add(lblPendientes, 0, 0);
                        pPendientes.Children.Add(vPendiente, 1, 0);


                        // Row for totalPendientesCobrados. This amount is added in the total to
                        // hand over, both on the card and on the page.
                        Grid pPendientesCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lblPendientesCobrados = new Label
                        {
                            Text = "Alb. pdte. cobrados:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vPendienteCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalPendientesCobrados, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        pPendientesCobrados.Children.Add(lblPendientesCobrados, 0, 0);
                        pPendientesCobrados.Children.Add(vPendienteCobrado, 1, 0);

                        // The grid named vCobrados shows totalVales. Vales are displayed and
                        // summed for their header label, but they do not enter the total to hand
                        // over.
                        Grid vCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lblvCobrados = new Label
                        {
                            Text = "Albaranes vales:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vvCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalVales, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        vCobrados.Children.Add(lblvCobrados, 0, 0);
                        vCobrados.Children.Add(vvCobrado, 1, 0);


                        // Row for totalCobradosDevolucion. This amount is subtracted in the total
                        // to hand over.
                        Grid dCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lbldCobrados = new Label
                        {
                            Text = "Dev. Abonadas:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vdCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalCobradosDevolucion, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        dCobrados.Children.Add(lbldCobrados, 0, 0);
                        dCobrados.Children.Add(vdCobrado, 1, 0);


                        // Row for totalPendientesDevolucion. It is only displayed and summed for
                        // its header, and it does not enter the total.
                        Grid dPendientes = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lbldPendientes = new Label
                        {
                            Text = "Dev. Pdte:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vdPendiente = new Label
                        {
                            Text = Decimal.Round(item.totalPendientesDevolucion, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        dPendientes.Children.Add(lbldPendientes, 0, 0);
                        dPendientes.Children.Add(vdPendiente, 1, 0);

                        // Row for totalPendientesCobradosDevolucion. This is the second returned
                        // amount subtracted in the total to hand over.
                        Grid dPendientesCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lbldPendientesCobrados = new Label
                        {
                            Text = "Dev. pdte. Abonadas:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vdPendienteCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalPendientesCobradosDevolucion, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        dPendientesCobrados.Children.Add(lbldPendientesCobrados, 0, 0);
                        dPendientesCobrados.Children.Add(vdPendienteCobrado, 1, 0);


                        // Row for totalValesDevolucion. Like the vales row, it is displayed and
                        // summed but left out of the total.
                        Grid dvCobrados = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lbldvCobrados = new Label
                        {
                            Text = "Dev. vales:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vdvCobrado = new Label
                        {
                            Text = Decimal.Round(item.totalValesDevolucion, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        dvCobrados.Children.Add(lbldvCobrados, 0, 0);
                        dvCobrados.Children.Add(vdvCobrado, 1, 0);

                        // Row for totalComision. It is displayed and summed for the header, but it
                        // takes part in neither the card-skip test nor the total to hand over.
                        Grid tComisiones = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        Label lblComision = new Label
                        {
                            Text = "Comisiones:",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vComision = new Label
                        {
                            Text = Decimal.Round(item.totalComision, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        tComisiones.Children.Add(lblComision, 0, 0);
                        tComisiones.Children.Add(vComision, 1, 0);

                        // Fixed-length dash text that draws a rule, right-aligned so it sits above
                        // the total's value column.
                        Label lblLinea = new Label
                        {
                            Text = "------------------------------",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = 0
                        };

                        // Total row. It reuses the two-column layout, but its caption is larger
                        // (18) than the other rows' captions.
                        Grid tTotal = new Grid
                        {
                            Margin = 0,
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition { Width = GridLength.Star },
                                    new ColumnDefinition { Width = GridLength.Star }
                                }
                        };
                        // This local lblTotal hides the page's lblTotal member only inside this
                        // block. After the loop, lblTotal refers to the page member again, so
                        // renaming either one needs care.
                        Label lblTotal = new Label
                        {
                            Text = "Total a entregar",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 18,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        // Amount to hand over = cobrados + pendientesCobrados − gastos −
                        // cobradosDevolucion − pendientesCobradosDevolucion, rounded once after
                        // the arithmetic. For example, 100 + 20 − 15 − 5 − 0 gives 100. The result
                        // goes negative when expenses and returns exceed what was collected.
                        Label vTotal = new Label
                        {
                            Text = Decimal.Round(item.totalCobrados + item.totalPendientesCobrados - item.totalGastos
                                    - item.totalCobradosDevolucion - item.totalPendientesCobradosDevolucion, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        Label lblTotalVendido = new Label
                        {
                            Text = "Total vendido",
                            TextColor = Color.FromHex("#003D68"),
                            FontSize = 18,
                            HorizontalTextAlignment = TextAlignment.Start,
                            Margin = new Thickness(20, 0, 0, 0)
                        };
                        Label vTotalVendido = new Label
                        {
                            Text = Decimal.Round(item.totalCobrados + item.totalPendientesCobrados + item.totalVales, 2) + "€",
                            TextColor = Color.Gray,
                            FontSize = 15,
                            HorizontalTextAlignment = TextAlignment.End,
                            Margin = new Thickness(0, 0, 50, 0)
                        };
                        // Only the total caption and its value are placed in the total row's grid.
                        tTotal.Children.Add(lblTotal, 0, 0);
                        tTotal.Children.Add(vTotal, 1, 0);

                        // The order of these Add calls is the top-to-bottom order of the rows on
                        // the card. Reordering them changes the layout but not any sum.
                        sLayout.Children.Add(lblTrabajador);
                        sLayout.Children.Add(tGastos);
                        sLayout.Children.Add(pCobrados);
                        sLayout.Children.Add(pPendientes);
                        sLayout.Children.Add(pPendientesCobrados);
                        sLayout.Children.Add(vCobrados);
                        sLayout.Children.Add(dCobrados);
                        sLayout.Children.Add(dPendientes);
                        sLayout.Children.Add(dPendientesCobrados);
                        sLayout.Children.Add(dvCobrados);
                        sLayout.Children.Add(tComisiones);
                        // The separator is added just before the total row, so it visually closes
                        // the list of amounts.
                        sLayout.Children.Add(lblLinea);
                        sLayout.Children.Add(tTotal);

                        // The frame is given its content before being attached, so the card
                        // appears complete in stack.
                        f.Content = sLayout;
                        #endregion

                        // The finished card is appended to stack, which keeps cards in the same
                        // order as the response records.
                        stack.Children.Add(f);

                        // Each header sum adds the value the card shows after rounding, not the
                        // raw amount. A header therefore equals the sum of the card values. For
                        // example, two records of 0.005 each round to 0.00 under the to-even rule
                        // and add up to 0.00, whereas rounding their raw sum, 0.010, would give
                        // 0.01.
                        _totalGasto += Decimal.Round(item.totalGastos, 2);
                        _totalCobrado += Decimal.Round(item.totalCobrados, 2);
                        _totalPendiente += Decimal.Round(item.totalPendientes, 2);
                        _totalPendienteCobrado += Decimal.Round(item.totalPendientesCobrados, 2);
                        _totalValeCobrado += Decimal.Round(item.totalVales, 2);
                        _devolucionCobrada += Decimal.Round(item.totalCobradosDevolucion, 2);
                        _devolucionPendiente += Decimal.Round(item.totalPendientesDevolucion, 2);
                        _devolucionPendienteCobrado += Decimal.Round(item.totalPendientesCobradosDevolucion, 2);
                        _devolucionValeCobrado += Decimal.Round(item.totalValesDevolucion, 2);
                        _totalComisiones += Decimal.Round(item.totalComision, 2);
                        // The per-record amount is rounded after its five parts are combined, so
                        // this addend matches the value shown on that card's total row exactly.
                        _total += Decimal.Round(item.totalCobrados + item.totalPendientesCobrados - item.totalGastos
                                    - item.totalCobradosDevolucion - item.totalPendientesCobradosDevolucion, 2);
                    }
                }

                // Header labels are written only after every card is built. Rounding again here
                // changes nothing, because each addend already had at most two decimals, and so
                // does their sum.
                lblTotalGasto.Text = Decimal.Round(_totalGasto, 2) + "€";
                lblTotalCobrado.Text = Decimal.Round(_totalCobrado, 2) + "€";
                lblTotalPendiente.Text = Decimal.Round(_totalPendiente, 2) + "€";
                lblTotalVales.Text = Decimal.Round(_totalValeCobrado, 2) + "€";
                lblTotalPendientesCobrados.Text = Decimal.Round(_totalPendienteCobrado, 2) + "€";
                lblTotalCobradoDevolucion.Text = Decimal.Round(_devolucionCobrada, 2) + "€";
                lblTotalPendienteDevolucion.Text = Decimal.Round(_devolucionPendiente, 2) + "€";
                lblTotalValesDevolucion.Text = Decimal.Round(_devolucionValeCobrado, 2) + "€";
                lblTotalPendientesCobradosDevolucion.Text = Decimal.Round(_devolucionPendienteCobrado, 2) + "€";
                lblTotalComisiones.Text = Decimal.Round(_totalComisiones, 2) + "€";
                // The page total is rebuilt from five of the header sums with the same formula
                // each card uses, so it combines per-field rounded values. A card's own total, by
                // contrast, is rounded after combining. For example, cobrados 0.015 and gastos
                // 0.005 show a card total of 0.01, while the header sums 0.02 and 0.00 give 0.02
                // here.
                lblTotal.Text = Decimal.Round(_totalCobrado + _totalPendienteCobrado - _totalGasto
                                    - _devolucionCobrada - _devolucionPendienteCobrado, 2) + "€"; 
            }
            else 
            {
                // Reached on any non-OK response. Because stack was cleared before the request, no
                // cards remain, and every header label is reset to "0€".
                lblTotalGasto.Text = "0€";
                lblTotalCobrado.Text = "0€";
                lblTotalPendiente.Text = "0€";
                lblTotalVales.Text = "0€";
                lblTotalCobradoDevolucion.Text = "0€";
                lblTotalPendienteDevolucion.Text = "0€";
                lblTotalValesDevolucion.Text = "0€";
                lblTotalComisiones.Text = "0€";
                // Together with the lines around it, this resets the same eleven header labels
                // that the OK branch writes, so no stale figure from an earlier refresh stays on
                // screen.
                lblTotalPendientesCobrados.Text = "0€";
                lblTotalPendientesCobradosDevolucion.Text = "0€";
                lblTotal.Text = "0€";
            }
            
        }
	}
}
