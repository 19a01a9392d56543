// Stand-in for the app's REST server (stubs/Server): seed of the pending delivery notes. Key in datos.json:
// AlbaranesPendientes, sale and return lines in the movements table's format (Stock) not yet collected; they are
// moved into Datos.Stocks once the seed is read, so the notes are the table's own rows.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Server
{
    public partial class Datos
    {
        /// <summary>Seed only: empty once read (its rows are in Stocks).</summary>
        public List<Stock> AlbaranesPendientes { get; set; } = new List<Stock>();

        [OnDeserialized]
        private void MoverAlbaranesPendientes(StreamingContext contexto)
        {
            Stocks.AddRange(AlbaranesPendientes);
            AlbaranesPendientes.Clear();
        }
    }
}
