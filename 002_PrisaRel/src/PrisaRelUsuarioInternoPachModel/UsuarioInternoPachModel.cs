/*
 * Pairs a DateTime under JSON key fecha with a string under key almacen.
 */
using System;
using Newtonsoft.Json;

namespace PrisaRelUsuarioInternoPachModel
{
    class UsuarioInternoPachModel
    {
        [JsonProperty("fecha")]
        public DateTime fecha { get; set; }

        [JsonProperty("almacen")]
        public string almacen { get; set; }
    }
}
