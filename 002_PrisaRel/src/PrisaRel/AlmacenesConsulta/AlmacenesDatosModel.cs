/*
 * Maps a JSON document holding an "almacenes" array and a "productos" array onto two typed lists,
 * and back again. Both directions go through the serializer settings held in Converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PrisaRelWAPPAlmacenEstadoActual;
using PrisaRelWAPPAlmacenTotal;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRel.AlmacenesConsulta
{
    public class AlmacenesDatosModel
    {
        [JsonProperty("almacenes")]
        public List<WAPPAlmacenEstadoActualModel> almacenes { get; set; }

        [JsonProperty("productos")]
        public List<WAPPAlmacenTotalModel> productos { get; set; }

        public static AlmacenesDatosModel FromJson(string json) => JsonConvert.DeserializeObject<AlmacenesDatosModel>(json, Converter.Settings);

        public static string ToJson(AlmacenesDatosModel self) => JsonConvert.SerializeObject(self, Converter.Settings);

    }
    internal static class Converter
    {
        /// <summary>
        /// Date-like strings stay strings while reading, and the ISO converter then parses them for
        /// DateTime members, reading ones without an offset as UTC. Null members are left out on
        /// write and left unassigned on read.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            }
        };
    }

}
