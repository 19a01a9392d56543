using System.Linq;
using Xunit;

namespace PrisaRel.Tests
{
    public class SesionTests : PruebaTelefono
    {
        public SesionTests(ServidorPrueba servidor) : base(servidor) { }

        [Fact]
        public void EntrarLlevaAlMenuConLasEntradasDeSusPermisos()
        {
            string pantalla = Entrar("vendedor");

            Assert.Contains("(HomePage)", pantalla);
            Assert.Contains("Juan", pantalla);
            Assert.Contains("Furgoneta 1", pantalla);
            Assert.Contains(System.DateTime.Today.ToString("dd-MM-yyyy"), pantalla);
            foreach (var entrada in new[] { "Registrar venta", "Acciones", "Pedidos", "Visitas", "Gastos", "Pendientes", "Rutas", "Resumen diario", "Almacenes", "Materiales", "Organizar predefinidos" })
                Assert.Contains("Label: " + entrada, pantalla);
        }

        [Fact]
        public void ClaveIncorrectaSeQuedaEnElLogin()
        {
            string pantalla = Entrar("vendedor", "mala");

            Assert.Contains("Usuario o clave incorrecta.", pantalla);
            Assert.Contains("(LoginPage)", pantalla);
        }
    }
}
