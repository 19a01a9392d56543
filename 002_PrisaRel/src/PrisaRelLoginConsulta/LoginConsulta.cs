/*
 * Reads the login response in one call: tax id, company name, user, warehouses and permissions
 * arrive as a single JSON object. Every nested object is parsed with this file's settings,
 * including the user, whose own identically configured Converter is not used here.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using PrisaRelWAPPAlmacen;
using PrisaRelWAPPUsuarioPermiso;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelLoginConsulta
{

    public class LoginConsulta
    {
        [JsonProperty("nif")]
        public string nif { get; set; }

        [JsonProperty("razonSocial")]
        public string razonSocial { get; set; }

        [JsonProperty("usuario")]
        public PrisaRelUsuario.UsuarioModel usuario { get; set; }

        [JsonProperty("almacenes")]
        public System.Collections.Generic.List<WAPPAlmacenModel> almacenes { get; set; }

        /// <summary>
        /// Left null, not empty, when the response lacks permissions or sends null, so callers
        /// check before iterating.
        /// </summary>
        [JsonProperty("permisos")]
        public System.Collections.Generic.List<WAPPUsuarioPermisoModel> permisos { get; set; }

        public static LoginConsulta FromJson(string json) => JsonConvert.DeserializeObject<LoginConsulta>(json, Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this LoginConsulta self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter
                {
                    // A date string with no offset is taken as UTC instead of local time, so the
                    // same text reads as the same instant on every device.
                    DateTimeStyles = DateTimeStyles.AssumeUniversal
                }
            },
        };
    }
}
