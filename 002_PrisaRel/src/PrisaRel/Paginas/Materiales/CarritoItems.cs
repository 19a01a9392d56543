/*
 * Plain data holders with settable properties and no logic: two pair an integer Id with a Nombre,
 * and the third adds four more strings.
 */
namespace PrisaRel.Paginas.Materiales {
    public class ItemProveedor {
        public int Id {get;set;}
        public string Nombre {get;set;}
    }

    public class ItemTipoMaterial {
        public int Id {get;set;}
        public string Nombre {get;set;}
    }

    /// <summary>
    /// None of the string properties has an initializer, so each stays null until assigned.
    /// </summary>
    public class ItemCliente {
        public int Id {get;set;}
        public string Nombre {get;set;}
        public string Poblacion {get;set;}
        public string Estado {get;set;}
        public string EstadoAbrv {get;set;}
        public string TipoCliente {get;set;}
    }
}
