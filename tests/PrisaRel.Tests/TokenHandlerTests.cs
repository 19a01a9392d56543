using System;
using System.Linq;
using PrisaRel.Api;
using Server;
using Xunit;

namespace PrisaRel.Tests
{
    public class TokenHandlerTests : IClassFixture<ServidorPrueba>
    {
        readonly ServidorPrueba servidor;

        public TokenHandlerTests(ServidorPrueba servidor)
        {
            this.servidor = servidor;
            Conexion.actualizarConexion(servidor.Url + "/api");
        }

        [Fact]
        public void RenuevaElTokenActivoYConservaElQueElServidorYaNoAcepta()
        {
            string token = Servidor.EmitirToken(servidor.Datos, servidor.Datos.Usuarios.First(u => u.NombreAcceso == "vendedor"));

            Assert.True(TokenHandler.tokenActivo(token));
            string nuevo = TokenHandler.refrescaToken(token);
            Assert.NotEqual(token, nuevo);
            Assert.True(TokenHandler.tokenActivo(nuevo));

            servidor.Datos.Sesiones[nuevo].CaducaUtc = DateTime.UtcNow.AddMinutes(-1);
            Assert.False(TokenHandler.tokenActivo(nuevo));
            Assert.Equal(nuevo, TokenHandler.refrescaToken(nuevo));
            Assert.False(TokenHandler.tokenActivo(null));
        }
    }
}
