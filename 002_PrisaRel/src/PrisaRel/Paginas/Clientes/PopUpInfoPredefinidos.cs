using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace PrisaRel.Paginas.Clientes
{
    /// <summary>
    /// Lets the user choose one of the client's preset orders; TaskCompletionSource gets its Id
    /// (0 when none is chosen). Written by the sales issue.
    /// </summary>
    public class PopUpInfoPredefinidos : PopupPage
    {
        public TaskCompletionSource<int> TaskCompletionSource { get; set; }

        public PopUpInfoPredefinidos(List<ItemCabeceraPredefinido> items)
        {
            throw new NotImplementedException();
        }
    }
}
