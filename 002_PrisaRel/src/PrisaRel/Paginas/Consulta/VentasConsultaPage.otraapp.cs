// Kept out of the build (see README, "Left out of the build"). From VentasConsultaPage.PlantillaTicket.cs: another app's ticket
// list (_ticketsAll, _tickets, LoadTicket, _ViewDataModelListView) and style framework loader (in a constructor), which
// need types that exist nowhere in this tree; that constructor and an empty BtnVer_Clicked also repeat the page's own
// (built in VentasConsultaPage.xaml.cs).

// ---- from VentasConsultaPage.PlantillaTicket.cs ----
        
        #region DATOS

        private List<ticket> _ticketsAll = new List<ticket>();
        // LoadTicket fills _ticketsAll, and _ViewDataModelListView binds _tickets to
        // ventasListView.
        private List<ticket> _tickets = new List<ticket>();        

        #endregion
        #region CONSTRUCTOR

        // Every direct child of Content is cast to Layout in the where clause, so Content must be
        // a Layout<View> whose children are all layouts, or the cast throws. Matching frames get
        // padding, margin and size from LocalConfig.Color.Style.Menu.Frame.
        public VntasConsultasPage()
        {
            InitializeComponent();

            (from x in ((Layout<View>)Content).Children
             where
             ((Layout)x).StyleId == "encabezadoFrame"
             ||
             ((Layout)x).StyleId == "containerFrame"
             ||
             ((Layout)x).StyleId == "footerFrame"
             ||
             ((Layout)x).StyleId == "headerFrame"
             select new
             {
                 // The original StyleId is copied here and ToList runs before ForEach, so the
                 // branches below compare the old id even after StyleId is overwritten.
                 element = x,
                 stylesId = ((Layout)x).StyleId,
                 padding = ((Layout)x).Padding,
                 margin = ((Layout)x).Margin,
                 width = ((Layout)x).WidthRequest,
                 height = ((Layout)x).HeightRequest
             }).ToList().ForEach(x =>
             {
                 ((Layout)x.element).Padding = new Thickness(LocalConfig.Color.Style.Menu.Frame.Padding.left, LocalConfig.Color.Style.Menu.Frame.Padding.top, LocalConfig.Color.Style.Menu.Frame.Padding.right, LocalConfig.Color.Style.Menu.Frame.Padding.bottom);
                 ((Layout)x.element).Margin = new Thickness(LocalConfig.Color.Style.Menu.Frame.Margin.left, LocalConfig.Color.Style.Menu.Frame.Margin.top, LocalConfig.Color.Style.Menu.Frame.Margin.right, LocalConfig.Color.Style.Menu.Frame.Margin.bottom);
                 ((Layout)x.element).WidthRequest = LocalConfig.Color.Style.Menu.Frame.Width.width;
                 ((Layout)x.element).HeightRequest = LocalConfig.Color.Style.Menu.Frame.Heigth.heigth;

                 // "encabezadoFrame" matches no branch, so it gets the spacing and size but keeps
                 // its StyleId.
                 if (x.stylesId == "headerFrame")
                 {
                     ((Layout)x.element).StyleId = TagUI.Header;
                 }
                 else if (x.stylesId == "containerFrame")
                 {
                     ((Layout)x.element).StyleId = TagUI.Container;
                 }
                 else if (x.stylesId == "footerFrame")
                 {
                     ((Layout)x.element).StyleId = TagUI.Footer;
                 }
             });


            // Blocks the constructor for LocalConfig.TimeSleep before the loads start.
            Thread.Sleep(LocalConfig.TimeSleep);
            // The three tasks start unawaited on the thread pool, so their order is not fixed and
            // the constructor returns before they finish.
            Task.Run(() =>LoadTicket());
            Task.Run(() => EditTicket());
            Task.Run(() => _ViewDataModelListView(false));
        }
        #endregion
        #region EVENTOS

        private void BtnVer_Clicked(object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {

			}
            finally
            {

            }
        }

        #endregion                
        #region METODOS

        // _isLoading makes a second call return at once while one is running. The outer finally
        // also runs on that early return and sets _isLoading to false.
        private async void LoadTicket(bool _reload = false)
        {
            try
            {
                if (_isLoading)
                {
                    return;
                }
                else
                {
                    _isLoading = true;

                    try
                    {
                        // The inner finally hides the loading dialog even when the load throws.
                        UserDialogs.Instance.ShowLoading("Cargando");

                        // Replaces _ticketsAll with a new empty list, so the following
                        // _ViewDataModelListView(true) finds a count of 0 and leaves the list view
                        // as it was.
                        _ticketsAll = null;

                        _ticketsAll = new List<ticket>();

                        _ViewDataModelListView(true);

                    }
                    catch (Exception ex)
                    {
                        // The caught exception is handed to ConfigException together with this
                        // method's MethodBase.
                        ConfigException exec = new ConfigException(ex, System.Reflection.MethodBase.GetCurrentMethod());
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            catch (Exception ex)
            {

			}
            finally
            {
                _isLoading = false;
            }
        }

        // Rebinds only when _reload is true and _ticketsAll holds at least one item. The
        // constructor's call passes false and so changes nothing.
        private void _ViewDataModelListView(bool _reload = false)
        {
            try
            {
                if (_reload)
                {
                    if (_ticketsAll != null && _ticketsAll.Count > 0)
                    {
                        _tickets = null;

                        _tickets = new List<ticket>();

                        // Clears the bound items before ventasListView is given the new _tickets
                        // list.
                        ventasListView.ItemsSource = null;
                        ventasListView.ItemsSource = _tickets;
                    }
                }
            }
            catch (Exception ex)
            {

			}
            finally
            {

            }
        }


        #endregion
