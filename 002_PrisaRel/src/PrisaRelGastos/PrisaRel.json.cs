/*
 * Holds the Json.NET settings for PrisaRelGastos: metadata keys get no special handling, date
 * strings are not parsed automatically, nulls are skipped, and timestamps with no offset are read
 * as UTC.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PrisaRelGastos
{
    internal static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            NullValueHandling = NullValueHandling.Ignore,
            Converters =
            {
                new IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
,
            },
        };
    }
}
