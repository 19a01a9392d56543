namespace PrisaRel.Paginas.InformacionNFC
{
    /// <summary>
    /// La clase ItemCliente contiene los atributos a trabajar
    /// en las entrevistas de las empresas
    /// </summary>
    public class ItemCliente
    {
        /// <summary>
        /// La propiedad Id almacena el Id de los Clientes
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// La propiedad Nombre almacena los Nombres de los
        /// Clientes
        /// </summary>
        public string Nombre { get; set; }

        /// <summary>
        /// La propiedad Poblacion contiene las poblaciones
        /// de los Clientes
        /// </summary>
        public string Poblacion { get; set; }

        /// <summary>
        /// La propiedad Estado almacena los estados de los
        /// Clientes
        /// </summary>
        public string Estado { get; set; }

        /// <summary>
        /// La propiedad EstadoAbrv almacena las abreviaturas de los
        /// estados de las empresas
        /// </summary>
        public string EstadoAbrv { get; set; }

        /// <summary>
        /// La propiedad TipoCliente almacena los tipos de los clientes
        /// que se trabajan en la entrevistas de los pagos
        /// </summary>
        public string TipoCliente { get; set; }
    }
}
