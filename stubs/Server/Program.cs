// Stand-in for the app's REST server (stubs/Server): entry point.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--datos PATH]
// Without --urls (and without ASPNETCORE_URLS) it listens on http://127.0.0.1:5080.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var lista = args.ToList();
            string datosPath = null;
            int i = lista.FindIndex(a => a == "--datos");
            if (i >= 0 && i + 1 < lista.Count)
            {
                datosPath = lista[i + 1];
                lista.RemoveRange(i, 2);
            }
            if (!lista.Any(a => a.StartsWith("--urls", StringComparison.OrdinalIgnoreCase)) &&
                string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ASPNETCORE_URLS")))
            {
                lista.Add("--urls");
                lista.Add("http://127.0.0.1:5080");
            }
            Servidor.Crear(lista.ToArray(), datosPath).Run();
        }
    }
}
