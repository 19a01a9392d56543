/*
 * Holds the Json.NET settings for this namespace. Metadata keys such as $type are read as ordinary
 * properties, and dates are parsed only by the ISO converter, with offset-less values taken as
 * UTC. Null values are skipped when reading and when writing.
 */
namespace PrisaRelEntradaConsultaDatosModel
{
    using System;

    using System.Globalization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal static class Converter
    {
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
