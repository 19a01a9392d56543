/*
 * Declares an empty request class with no members.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using PrisaRel.Clases;
using Newtonsoft.Json;

namespace PrisaRel.Api
{
    class PeticionesExpediente
    {
    }
}
