/*
 * Adds JSON array reading and writing for grouped quantity entries. Writing goes through this
 * namespace's Settings while reading takes another namespace's, so the two directions can diverge
 * if either object is changed.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WAPPProductoPredefinidosCantidadesGrupos
{
    public partial class WAPPProductoPredefinidosCantidadesGruposModel
    {
        /// <summary>
        /// Reads with the settings held by PrisaRelWAPPUsuarioPermiso.Converter, not the
        /// Converter declared in this namespace. Changes to the local Settings therefore do not
        /// affect reading.
        /// </summary>
        public static WAPPProductoPredefinidosCantidadesGruposModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPProductoPredefinidosCantidadesGruposModel[]>(json, PrisaRelWAPPUsuarioPermiso.Converter.Settings);
    }

    public static class Serialize
    {
        /// <summary>
        /// Nulls are dropped here, so an entry with Tipo null, Producto "A" and Cantidad 2 is
        /// written as {"Producto":"A","Cantidad":2}.
        /// </summary>
        public static string ToJson(this WAPPProductoPredefinidosCantidadesGruposModel[] self) => JsonConvert.SerializeObject(self, WAPPProductoPredefinidosCantidadesGrupos.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// Only ToJson in this namespace uses this instance.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
