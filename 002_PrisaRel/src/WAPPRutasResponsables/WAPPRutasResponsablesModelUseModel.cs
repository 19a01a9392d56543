/*
 * Adds JSON array reading and writing for these rows through one shared Settings object. Booleans
 * missing from the input read as false, so an absent ActivoRuta cannot be told apart from an
 * explicit false.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WAPPRutasResponsables
{
    public partial class WAPPRutasResponsablesModel
    {
        /// <summary>
        /// A top-level JSON object, not an array, makes this throw.
        /// </summary>
        public static WAPPRutasResponsablesModel[] FromJson(string json) => JsonConvert.DeserializeObject<WAPPRutasResponsablesModel[]>(json, WAPPRutasResponsables.Converter.Settings);
    }

    public static class Serialize
    {
        public static string ToJson(this WAPPRutasResponsablesModel[] self) => JsonConvert.SerializeObject(self, WAPPRutasResponsables.Converter.Settings);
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
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
