// Stand-in for the app's REST server (stubs/Server): materials placed at clients (freezers, bottle coolers...),
// seeded from datos.json — material types and states, the materials with their NFC ids, the client assignments
// (ClientesMateriales) — and the rules the material routes use (RutasMateriales.cs). Suppliers and clients are
// the core data's (Datos.Ventas.cs); a tag read at a client is a visit in Datos.Visitas (Datos.Visitas.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public partial class Datos
    {
        public List<TipoMaterial> TiposMaterial { get; set; } = new List<TipoMaterial>();

        public List<EstadoMaterial> EstadosMaterial { get; set; } = new List<EstadoMaterial>();

        public List<Material> Materiales { get; set; } = new List<Material>();

        /// <summary>Which client holds which material: a row without FechaRetiro is the material's current place.</summary>
        public List<ClienteMaterial> ClientesMateriales { get; set; } = new List<ClienteMaterial>();

        /// <summary>The open assignment (not withdrawn) of a material, or null when the material is free.</summary>
        public ClienteMaterial AsignacionDe(int idMaterial) =>
            ClientesMateriales.FirstOrDefault(a => a.IdMaterial == idMaterial && a.FechaRetiro == null);

        /// <summary>Places a material at a client (a new open assignment with a new Id) and keeps the material's IdClienteActual.</summary>
        public ClienteMaterial Asignar(Material material, ClienteMaterial asignacion)
        {
            asignacion.Id = ClientesMateriales.Select(a => a.Id).DefaultIfEmpty(0).Max() + 1;
            asignacion.IdMaterial = material.Id;
            ClientesMateriales.Add(asignacion);
            material.IdClienteActual = asignacion.IdCliente;
            return asignacion;
        }

        /// <summary>A material as a WAPPMaterialesModel: its type and state names and, when placed, its client and assignment.</summary>
        public MaterialApp MaterialParaApp(Material m)
        {
            var asignacion = AsignacionDe(m.Id);
            return new MaterialApp
            {
                Id = m.Id, IdTipoMaterial = m.IdTipoMaterial, NSerie = m.NSerie, FechaCompra = m.FechaCompra, Precio = m.Precio,
                IdProveedor = m.IdProveedor, IdEstadoMaterial = m.IdEstadoMaterial, IdClienteActual = m.IdClienteActual,
                IdEmpleadoAlta = m.IdEmpleadoAlta, FechaAlta = m.FechaAlta,
                TipoMaterial = TiposMaterial.FirstOrDefault(t => t.Id == m.IdTipoMaterial)?.Nombre,
                EstadoMaterial = EstadosMaterial.FirstOrDefault(e => e.Id == m.IdEstadoMaterial)?.Nombre,
                Ocupado = asignacion != null, IdNFC = m.IdNFC, IdCliente = asignacion?.IdCliente,
                Nombre = asignacion == null ? null : ClientePorId(asignacion.IdCliente)?.Nombre, IdClienteMaterial = asignacion?.Id,
            };
        }
    }

    /// <summary>A material type; keys as the app's WAPPTipoMaterialModel.</summary>
    public class TipoMaterial
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>A material state (IdEstadoMaterial; the app registers with 1). Server only; its Nombre goes out as EstadoMaterial.</summary>
    public class EstadoMaterial
    {
        public int Id { get; set; }
        /// <summary>Must not be empty: the material list shows its first letter.</summary>
        public string Nombre { get; set; }
    }

    /// <summary>A material; keys as the app's MaterialesModel (POST Materiales stores it as sent, with a new Id).</summary>
    public class Material
    {
        public int Id { get; set; }
        public int IdTipoMaterial { get; set; }
        public string NSerie { get; set; }
        public DateTime? FechaCompra { get; set; }
        public double Precio { get; set; }
        public int? IdProveedor { get; set; }
        public int IdEstadoMaterial { get; set; }
        /// <summary>What the material's NFC tag holds ("yyyyMMddhhmmss-IdTrabajador-IdNotificacion"), or null without a chip.</summary>
        public string IdNFC { get; set; }
        /// <summary>The client holding it (kept with its open ClientesMateriales row).</summary>
        public int? IdClienteActual { get; set; }
        public int? IdEmpleadoAlta { get; set; }
        public DateTime? FechaAlta { get; set; }
    }

    /// <summary>A material as the app reads it: its row with the keys of the app's WAPPMaterialesModel added.</summary>
    public class MaterialApp : Material
    {
        public string TipoMaterial { get; set; }
        public string EstadoMaterial { get; set; }
        public bool Ocupado { get; set; }
        public int? IdCliente { get; set; }
        /// <summary>The client's name.</summary>
        public string Nombre { get; set; }
        public int? IdClienteMaterial { get; set; }
    }

    /// <summary>A material placed at a client; keys as the app's ClientesMaterialModel.</summary>
    public class ClienteMaterial
    {
        public int Id { get; set; }
        public int IdCliente { get; set; }
        public int IdMaterial { get; set; }
        public DateTime? FechaEntrega { get; set; }
        /// <summary>Null while the material is at the client.</summary>
        public DateTime? FechaRetiro { get; set; }
        public int IdEmpleadoEntrega { get; set; }
        public int? IdEmpleadoRetira { get; set; }
        public bool ContratoDeposito { get; set; }
    }
}
