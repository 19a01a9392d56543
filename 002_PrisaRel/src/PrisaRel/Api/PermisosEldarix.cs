namespace PrisaRel.Api
{
    /// <summary>
    /// Permission ids of the consultation menu (the ids the home menu does not use).
    /// </summary>
    public enum PermisosEldarix
    {
        PERMISO_CONSULTA_VENTA_USUARIO = 23,
        PERMISO_CONSULTA_PEDIDO_USUARIO = 24,
        PERMISO_CONSULTA_RESUMEN_TOTAL_USUARIO = 25,
        PERMISO_CONSULTA_FACTURAS_USUARIO = 28,
        PERMISO_CONSULTA_ALBARANES_USUARIO = 29
    }
}
