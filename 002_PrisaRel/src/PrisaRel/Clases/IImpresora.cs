namespace PrisaRel
{
    /// <summary>
    /// The Bluetooth printer of the platform (DependencyService). Returns 0 when the printer
    /// can't be connected, 1 when sending fails, 2 when the ticket was printed.
    /// </summary>
    public interface IImpresora
    {
        int PrintText(string mensaje, string Print, byte[] logo);
    }
}
