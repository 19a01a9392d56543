// Stand-in for the app's REST server (stubs/Server): the worker actions' data — the actions of flows 1 (entry) and
// 3 (transfer) and the return seeded beside the core data's, the lots a warehouse holds and what of a transfer is still unused, all
// computed from the stock movements (Datos.Stocks, Datos.Ventas.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Server
{
    public partial class Datos
    {
        /// <summary>Seed only: datos.json key "AccionesTrabajadores" (after "Acciones"), added to <see cref="Acciones"/>.</summary>
        [JsonProperty]
        private List<Accion> AccionesTrabajadores { set => Acciones.AddRange(value); }

        /// <summary>
        /// Units of each lot of a product in a warehouse, oldest lot first ("" = units that came in without a lot), from
        /// the movements in order: a row with a lot moves that lot, a row without one takes from the oldest lots first.
        /// </summary>
        public Dictionary<string, int> Lotes(int idAlmacen, int idProducto)
        {
            var lotes = new Dictionary<string, int>();
            foreach (var s in Stocks.Where(s => s.IdProducto == idProducto).OrderBy(s => s.Id))
            {
                string lote = s.Trazabilidad ?? "";
                if (s.IdAlmacen == idAlmacen) lotes[lote] = lotes.GetValueOrDefault(lote) + s.Cantidad;
                if (s.IdAlmacenOrigen != idAlmacen) continue;
                if (s.Trazabilidad != null) { lotes[lote] = lotes.GetValueOrDefault(lote) - s.Cantidad; continue; }
                int falta = s.Cantidad;
                foreach (string clave in lotes.Keys.ToList())
                {
                    int toma = Math.Min(falta, Math.Max(lotes[clave], 0));
                    lotes[clave] -= toma;
                    falta -= toma;
                }
            }
            return lotes;
        }

        /// <summary>What of a transfer its destination still holds (of its lot, when it has one): the part that may be undone.</summary>
        public int Disponible(Stock traspaso)
        {
            int queda = traspaso.IdAlmacen == null ? 0 : Existencias(traspaso.IdAlmacen.Value, traspaso.IdProducto, traspaso.Trazabilidad);
            return Math.Clamp(queda, 0, traspaso.Cantidad);
        }
    }
}
