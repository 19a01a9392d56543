/*
 * A master-detail shell whose side menu lists three entries. Choosing an entry replaces the detail
 * pane with a new navigation stack rooted at that entry's page, then closes the menu. The
 * constructor fills the menu and opens on HomePage. Logging out clears the static user on
 * LoginPage and makes a new LoginPage the application's main page. ShowMessage awaits an alert
 * before running an optional callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrisaRel.Paginas.Configuracion;

namespace PrisaRel.Paginas.Inicio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : MasterDetailPage
    {

        public MenuPage()
        {
            InitializeComponent();
            menuList.ItemsSource = getMenuList();
            Type page = typeof(HomePage);
            // Activator.CreateInstance needs a public parameterless constructor on the page type,
            // and the cast needs that type to derive from Page.
            Detail = new NavigationPage((Page)Activator.CreateInstance(page));
            IsPresented = false;
        }

        public List<InicioPageMenuItem> getMenuList()
        {
            // OnMenuItemSelected chooses what to do by Id, not by Title or list position. The
            // logout entry's TargetPage is never read.
            return new List<InicioPageMenuItem>
                {
                    new InicioPageMenuItem { Id = 1, Title = "Menu principal", TargetPage = typeof(HomePage)},
                    new InicioPageMenuItem { Id = 2, Title = "Configuración", TargetPage = typeof(ConfiguracionPage)},
                    new InicioPageMenuItem { Id = 0, Title = "Cerrar Sesión", TargetPage = typeof(HomePage)}
                };
        }

        void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (InicioPageMenuItem)e.SelectedItem;



            // Id 0 is the logout entry. The confirmation runs asynchronously and the method returns,
            // so the current page stays until the user answers.
            if (item.Id == 0)
            {
                Device.BeginInvokeOnMainThread(async () => {
                    // DisplayAlert returns true when the accept button, "Si", is pressed.
                    if (await DisplayAlert("Confirmar salida", "¿Realmente desea cerrar la sesión?", "Si", "No"))
                    {
                        logOut();
                    }
                    else
                    {
                        // On "No" only the menu closes, and the current detail page stays.
                        IsPresented = false;
                    }
                });
                return;
            }

            if(item.Id == 1)
            {
                Type page = item.TargetPage;
                Detail = new NavigationPage((Page)Activator.CreateInstance(page));
                IsPresented = false;
            }

            if(item.Id == 2)
            {
                Type page = item.TargetPage;
                Detail = new NavigationPage((Page)Activator.CreateInstance(page));
                IsPresented = false;
                return;
            }

            // Reached for Id 1 only; it therefore builds its page twice, the second replacing the
            // first. Id 0 and Id 2 return early.
            Type page2 = item.TargetPage;
            Detail = new NavigationPage((Page)Activator.CreateInstance(page2));
            IsPresented = false;
        }


        public async Task ShowMessage(string message,
                                        string title,
                                        string buttonText,
                                        Action afterHideCallback)
        {
            await DisplayAlert(title, message, buttonText);
            // The callback runs after the alert is dismissed. A null callback is skipped.
            afterHideCallback?.Invoke();
        }

        /// <summary>
        /// It is static, so it can be called without a MenuPage. It leaves Detail alone because the
        /// whole MainPage is replaced.
        /// </summary>
        public static void logOut()
        {
            LoginPage.usuario = null;
            Application.Current.MainPage = new LoginPage();
        }

        private void Configuracion_Clicked(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// A menu row whose Title is shown in the list and whose TargetPage is instantiated when the
    /// row is selected.
    /// </summary>
    public class InicioPageMenuItem
    {
        public InicioPageMenuItem()
        {
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetPage { get; set; }
    }
}
