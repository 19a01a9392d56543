// Stand-in for Mono.Android: Android.App (Activity, ActivityAttribute), Android.Content.Intent, Android.OS.Bundle,
// Android.Runtime (resource designer attributes), Android.Widget (namespace only).
using System;
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>Key/value bag of strings, as an Intent's extras or a saved state.</summary>
    public class Bundle
    {
        readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string GetString(string key) => key != null && _values.TryGetValue(key, out var v) ? v : null;
        public void PutString(string key, string value) => _values[key] = value;
        public bool ContainsKey(string key) => key != null && _values.ContainsKey(key);
    }
}

namespace Android.Content
{
    using Android.OS;

    /// <summary>The intent an activity is started with; only its string extras.</summary>
    public class Intent
    {
        Bundle _extras;

        /// <summary>Null while no extra was put, as on Android.</summary>
        public Bundle Extras => _extras;

        public Intent PutExtra(string name, string value)
        {
            (_extras ??= new Bundle()).PutString(name, value);
            return this;
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    /// <summary>An Android activity: the host creates it, sets its Intent and calls OnCreate.</summary>
    public class Activity
    {
        public Intent Intent { get; set; }

        /// <summary>True once Finish() ran (the back key left the app).</summary>
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnBackPressed() => Finish();

        public virtual void Finish() => IsFinishing = true;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }
}


namespace Android.Runtime
{
    /// <summary>Marks the generated Resource class of an Android project.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        /// <summary>On Android this copies library resource ids into the app's Resource class; nothing to do here.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.Widget
{
    /// <summary>Only the namespace is used (an unused <c>using Android.Widget;</c>).</summary>
    internal static class NamespaceMarker { }
}
