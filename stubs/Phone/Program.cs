// The phone's console: dotnet run --project stubs/Phone -- [--data DIR] [--directory URL]
//   [--notification TITLE|MESSAGE] [--action ACTION] [--paired NAME,NAME]
// Starts the app, prints the screen, then reads commands (terminal or pipe) and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrisaRel.Phone
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null, directory = null, notification = null, action = null;
            IEnumerable<string> paired = null;
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException("missing value after " + args[i]);
                switch (args[i])
                {
                    case "--data": data = Next(); break;
                    case "--directory": directory = Next(); break;
                    case "--notification": notification = Next(); break;
                    case "--action": action = Next(); break;
                    case "--paired": paired = Next().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries); break;
                    case "-h": case "--help":
                        Console.WriteLine("usage: Phone [--data DIR] [--directory URL] [--notification TITLE|MESSAGE] [--action ACTION] [--paired NAME,NAME]");
                        Console.WriteLine(Telefono.Ayuda);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            using var phone = new Telefono(data, directory, paired);
            phone.Arrancar(notification, action);
            foreach (var e in phone.Errores) Console.WriteLine(e);
            Console.Write(phone.Pantalla());
            bool piped = Console.IsInputRedirected;
            while (true)
            {
                if (!piped) Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null) break;
                if (piped) Console.WriteLine("> " + line);
                var verb = line.Trim().Split(' ')[0].ToLowerInvariant();
                Console.Write(phone.Ejecutar(line));
                if (verb == "quit" || verb == "exit") break;
            }
            return 0;
        }
    }
}
