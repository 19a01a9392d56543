// The phone stand-in: plays Android for the app. It sets the devices' hooks (data folder, paired printers, device
// id, secure storage), starts the app's MainActivity as Android does (create, Intent, OnCreate), pumps the UI
// thread, prints the screen and runs the user's commands. Used by the console (Program.cs) and by tests.
using System;
using System.Threading;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Bluetooth;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace PrisaRel.Phone
{
    public class Telefono : IDisposable
    {
        public const string DirectorioPorDefecto = "http://127.0.0.1:5080/directorio";
        public const string ImpresoraPorDefecto = "Impresora-BT";

        static bool _fingerprintWaitRegistered;
        readonly List<string> _errores = new List<string>();
        global::Android.App.Activity _activity;

        /// <param name="dataDir">The phone's storage (Application.Properties, secure storage, printer files, device id); default ./phone-data.</param>
        /// <param name="directory">The company-code directory the app asks for its server (LoginPage.server).</param>
        /// <param name="paired">Names of the paired Bluetooth devices (default one printer, "Impresora-BT").</param>
        /// <param name="droidAssembly">Assembly holding the MainActivity (default PrisaRel.Droid).</param>
        public Telefono(string dataDir = null, string directory = null, IEnumerable<string> paired = null, string droidAssembly = "PrisaRel.Droid")
        {
            DataDir = Path.GetFullPath(dataDir ?? "phone-data");
            Directorio = directory ?? DirectorioPorDefecto;
            Emparejados = (paired ?? new[] { ImpresoraPorDefecto }).Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).ToList();
            DroidAssembly = droidAssembly;
            Directory.CreateDirectory(DataDir);
        }

        public string DataDir { get; }
        public string Directorio { get; }
        public IReadOnlyList<string> Emparejados { get; }
        public string DroidAssembly { get; }
        bool _arrancado;

        /// <summary>The headless platform of this start (dispatcher, app, pages, popups, alerts).</summary>
        public HeadlessHost Host => Headless.Current;

        public Application App => Host?.Application;

        /// <summary>Every ERROR line since the start.</summary>
        public IReadOnlyList<string> Errores => _errores.ToList();

        /// <summary>Virtual time added after each command (timers of the app).</summary>
        public TimeSpan PasoDeTiempo { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>The device id kept in &lt;data&gt;/device-id (made once).</summary>
        public string DeviceId { get; private set; }

        /// <summary>Sets the devices' hooks. Done by Arrancar; public for tests that need them without a start.</summary>
        public void PrepararDispositivos()
        {
            Headless.DataFolder = DataDir;
            Xamarin.Essentials.SecureStorage.FilePath = Path.Combine(DataDir, "securestorage.json");
            BluetoothAdapter.DataFolder = DataDir;
            BluetoothAdapter.Paired = Emparejados.ToList();
            // Bluetooth is switched on again at every start, so "bluetooth off" lasts only until
            // the next "open"; a phone keeps the setting across app starts.
            BluetoothAdapter.Enabled = true;
            Plugin.BLE.CrossBluetoothLE.Devices.Clear();
            Plugin.BLE.CrossBluetoothLE.Devices.AddRange(Emparejados.Select(n => new Plugin.BLE.NativeBluetoothDevice(n, BluetoothAdapter.AddressOf(n))));
            Plugin.BLE.CrossBluetoothLE.IsOn = true;
            Plugin.NFC.CrossNFC.IsSupported = true;
            Plugin.NFC.CrossNFC.Current = new Plugin.NFC.NFCImplementation();
            var idFile = Path.Combine(DataDir, "device-id");
            // The id is made at random once per data folder and read back on later starts, rather
            // than taken from the device.
            if (!File.Exists(idFile)) File.WriteAllText(idFile, Guid.NewGuid().ToString("N").Substring(0, 16));
            DeviceId = File.ReadAllText(idFile).Trim();
            Plugin.DeviceInfo.DeviceInfoImplementation.DeviceId = DeviceId;
            if (!_fingerprintWaitRegistered)
            {
                _fingerprintWaitRegistered = true;
                Headless.UserWaitSources.Add(() => Huella?.Pending != null ? 1 : 0);
            }
            PrisaRel.LoginPage.server = Directorio;
        }

        static Plugin.Fingerprint.FingerprintImplementation Huella => Plugin.Fingerprint.CrossFingerprint.Current as Plugin.Fingerprint.FingerprintImplementation;

        /// <summary>
        /// Starts the app as Android does: the MainLauncher activity is created, gets its Intent (a notification's
        /// extras "titulo"/"mensaje" from "TITLE|MESSAGE", or "action") and OnCreate runs on this thread, which becomes
        /// the UI thread. Then the UI thread is pumped.
        /// </summary>
        public void Arrancar(string notificacion = null, string action = null)
        {
            var type = BuscarActividad();
            // The phone is set up for Spain, as the devices of the app's users are: numbers and dates as in Spain.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            // A new phone shows no loading dialog left by an earlier one in this process. (The app's own statics,
            // e.g. LoginPage.usuario or Conexion.Url, stay for the whole process, as on Android.)
            if (!_arrancado) Acr.UserDialogs.UserDialogs.Instance = new Acr.UserDialogs.UserDialogsImpl();
            _arrancado = true;
            PrepararDispositivos();
            _activity = (global::Android.App.Activity)Activator.CreateInstance(type);
            var intent = new global::Android.Content.Intent();
            if (!string.IsNullOrEmpty(notificacion))
            {
                var parts = notificacion.Split('|', 2);
                intent.PutExtra("titulo", parts[0]);
                intent.PutExtra("mensaje", parts.Length > 1 ? parts[1] : "");
            }
            if (!string.IsNullOrEmpty(action)) intent.PutExtra("action", action);
            _activity.Intent = intent;
            var onCreate = type.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null,
                new[] { typeof(global::Android.OS.Bundle) }, null);
            // OnCreate is invoked by itself here, whereas on Android OnStart and OnResume follow
            // it. An exception from OnCreate becomes an ERROR line and the run goes on, where
            // Android would end the app.
            try { onCreate.Invoke(_activity, new object[] { null }); }
            catch (TargetInvocationException e) { Error(e.InnerException ?? e); }
            Bombear();
        }

        Type BuscarActividad()
        {
            var assembly = Assembly.Load(DroidAssembly);
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var type = types.FirstOrDefault(t => typeof(global::Android.App.Activity).IsAssignableFrom(t) && !t.IsAbstract &&
                t.GetCustomAttributes<global::Android.App.ActivityAttribute>().Any(a => a.MainLauncher));
            return type ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] class in " + assembly.FullName);
        }

        /// <summary>Runs the UI thread until idle, moves the virtual clock a little, and records exceptions as ERROR lines.</summary>
        public void Bombear()
        {
            if (Host == null) return;
            // Exceptions from queued UI work are recorded as ERROR lines and the phone carries on;
            // on a device, an unhandled exception on the UI thread ends the app.
            try { Host.Pump(); } catch (Exception e) { Error(e); }
            // In this class the clock moves only here and with "wait". The app's timers therefore
            // do not fire while the console waits for a command, as they would on a phone.
            if (PasoDeTiempo > TimeSpan.Zero)
            {
                try { Host.AdvanceTime(PasoDeTiempo); } catch (Exception e) { Error(e); }
                try { Host.Pump(); } catch (Exception e) { Error(e); }
            }
        }

        readonly List<string> _nuevosErrores = new List<string>();

        void Error(Exception e)
        {
            if (e is AggregateException ag) { foreach (var inner in ag.Flatten().InnerExceptions) Error(inner); return; }
            if (e is TargetInvocationException ti && ti.InnerException != null) { Error(ti.InnerException); return; }
            var frame = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim())
                .FirstOrDefault(l => l.StartsWith("at PrisaRel.", StringComparison.Ordinal) && !l.StartsWith("at PrisaRel.Phone.", StringComparison.Ordinal));
            var line = "ERROR: " + e.GetType().Name + ": " + Arbol.Unir(e.Message) + (frame != null ? " (" + frame.Split(" in ")[0] + ")" : "");
            _errores.Add(line);
            _nuevosErrores.Add(line);
        }

        // ------------------------------------------------------------------ screen

        /// <summary>The page the user looks at (under any popup), with the flyout menu when it is open.</summary>
        public Page PaginaActual => Host?.CurrentPage;

        /// <summary>What is on the screen now, as text.</summary>
        public string Pantalla()
        {
            var sb = new StringBuilder();
            if (Host == null || Host.Application == null)
            {
                sb.AppendLine("(the app is not running)");
                return sb.ToString();
            }
            if (Host.Finished)
            {
                sb.AppendLine("(the app is closed: 'open' starts it again)");
                return sb.ToString();
            }
            var page = PaginaActual;
            if (page != null)
            {
                var marks = new List<string>();
                var flyout = Host.FlyoutPage;
                if (flyout != null) marks.Add(flyout.IsPresented ? "menu open" : "menu");
                if (FlechaAtras(page) != null) marks.Add("back");
                sb.AppendLine("=== " + (string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ") + "(" + page.GetType().Name + ") ==="
                              + (marks.Count > 0 ? " [" + string.Join("] [", marks) + "]" : ""));
                // Only enabled toolbar items are listed, and secondary items are listed with the
                // rest. On Android a disabled item still shows, greyed, and secondary items sit
                // behind the overflow menu.
                var toolbar = page.ToolbarItems.Where(t => t.IsEnabled).Select(t => "[" + t.Text + "]").ToList();
                if (toolbar.Count > 0) sb.AppendLine("Toolbar: " + string.Join(" ", toolbar));
                foreach (var n in Arbol.Recorrer(page, "page").Where(n => n.Linea != null))
                    sb.Append(' ', 2 * n.Nivel).AppendLine(n.Linea);
            }
            var popups = Host.Popups;
            if (popups.Count > 0)
            {
                var top = popups[popups.Count - 1];
                sb.AppendLine("--- POPUP " + (string.IsNullOrEmpty(top.Title) ? "" : top.Title + " ") + "(" + top.GetType().Name + ")"
                              + (popups.Count > 1 ? " " + popups.Count + "/" + popups.Count : "") + " ---");
                foreach (var n in Arbol.Recorrer(top, "popup").Where(n => n.Linea != null))
                    sb.Append(' ', 2 + 2 * n.Nivel).AppendLine(n.Linea);
            }
            foreach (var alert in Host.Alerts.Pending)
            {
                var kind = alert.Kind == AlertKind.Alert ? "ALERT" : alert.Kind == AlertKind.ActionSheet ? "ACTION SHEET" : "PROMPT";
                sb.AppendLine("*** " + kind + " \"" + Arbol.Unir(alert.Title) + "\"" + (string.IsNullOrEmpty(alert.Message) ? "" : ": " + Arbol.Unir(alert.Message))
                              + " " + string.Join(" ", alert.Buttons.Select(b => "[" + b + "]"))
                              + (alert.Kind == AlertKind.Prompt ? " (answer TEXT to type it)" : ""));
            }
            var pending = Huella?.Pending;
            if (pending != null)
                sb.AppendLine("*** FINGERPRINT \"" + pending.Title + "\": " + pending.Reason + " (finger ok|fail)");
            var loading = (Acr.UserDialogs.UserDialogs.Instance as Acr.UserDialogs.UserDialogsImpl)?.LoadingTitle;
            if (loading != null) sb.AppendLine("... LOADING: " + loading);
            return sb.ToString();
        }

        static T Ancestro<T>(Element e) where T : Element
        {
            for (var p = e?.Parent; p != null; p = p.Parent) if (p is T t) return t;
            return null;
        }

        /// <summary>The NavigationPage whose navigation bar shows a back arrow over the page, or null.</summary>
        static NavigationPage FlechaAtras(Page page)
        {
            var nav = Ancestro<NavigationPage>(page);
            return nav != null && nav.Navigation.NavigationStack.Count > 1 ? nav : null;
        }

        /// <summary>The screen's elements in tree order: the top popup first, then the current page.</summary>
        public List<Nodo> Elementos()
        {
            var list = new List<Nodo>();
            if (Host?.TopPopup != null) list.AddRange(Arbol.Recorrer(Host.TopPopup, "popup"));
            if (PaginaActual != null) list.AddRange(Arbol.Recorrer(PaginaActual, "page"));
            return list.Where(n => n.EnPantalla).ToList();
        }

        /// <summary>The labels' texts on the screen (popup first), for tests.</summary>
        public List<string> Textos() =>
            Elementos().Where(n => n.Linea != null && n.Elemento is Label).Select(n => Arbol.Unir(Arbol.TextoDe((Label)n.Elemento))).ToList();

        /// <summary>An element on the screen by x:Name (popup first), or null.</summary>
        public T Buscar<T>(string nombre) where T : Element =>
            Elementos().Select(n => n.Elemento).OfType<T>().FirstOrDefault(e => e.StyleId == nombre);

        // ------------------------------------------------------------------ commands

        public const string Ayuda =
            "commands: type NAME TEXT | tap TEXT-or-NAME [#N] | pick NAME ITEM | date [NAME] dd/MM/yyyy | toggle [NAME] | row [LIST] N | " +
            "answer BUTTON | back | up | menu | done NAME | gps LAT LON | nfc TEXT | finger ok|fail | printed | bluetooth on|off | " +
            "wait SECONDS | open | screen | quit";

        /// <summary>Runs one command as the user would, pumps, and returns what the console prints: messages, ERROR lines, the screen.</summary>
        public string Ejecutar(string comando)
        {
            _nuevosErrores.Clear();
            int navegador = Xamarin.Essentials.Browser.Opened.Count, mapa = Xamarin.Essentials.Map.Opened.Count;
            string mensaje;
            bool mostrar = true;
            // Android delivers the user's input on the UI thread, so handlers start under its context.
            var previo = SynchronizationContext.Current;
            if (Host != null) SynchronizationContext.SetSynchronizationContext(Host.Dispatcher);
            try
            {
                mensaje = Hacer((comando ?? "").Trim(), ref mostrar);
            }
            catch (ComandoException e) { mensaje = "! " + e.Message; }
            catch (Exception e) { Error(e); mensaje = null; }
            finally { SynchronizationContext.SetSynchronizationContext(previo); }
            Bombear();
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(mensaje)) sb.AppendLine(mensaje);
            // What the phone opened in another app (browser, map navigation).
            foreach (var u in Xamarin.Essentials.Browser.Opened.Skip(navegador)) sb.AppendLine("BROWSER: " + u);
            foreach (var m in Xamarin.Essentials.Map.Opened.Skip(mapa)) sb.AppendLine("MAP: " + m);
            foreach (var e in _nuevosErrores) sb.AppendLine(e);
            if (mostrar) sb.Append(Pantalla());
            return sb.ToString();
        }

        sealed class ComandoException : Exception
        {
            public ComandoException(string m) : base(m) { }
        }

        static (string Head, string Tail) Partir(string s)
        {
            s = (s ?? "").Trim();
            int i = s.IndexOf(' ');
            return i < 0 ? (s, "") : (s.Substring(0, i), s.Substring(i + 1).Trim());
        }

        static string SinComillas(string s)
        {
            if (s != null && s.Length >= 2 && ((s[0] == '"' && s[s.Length - 1] == '"') || (s[0] == '\'' && s[s.Length - 1] == '\'')))
                return s.Substring(1, s.Length - 2);
            return s;
        }

        string Hacer(string comando, ref bool mostrar)
        {
            var (verb, rest) = Partir(comando);
            switch (verb.ToLowerInvariant())
            {
                case "": return null;
                case "help": case "?": return Ayuda;
                case "screen": return null;
                case "quit": case "exit": mostrar = false; return null;
                case "printed": mostrar = false; return Impreso();
                case "answer": return Responder(SinComillas(rest));
                case "finger": return Dedo(rest);
                case "gps":
                    {
                        var (lat, lon) = Partir(rest);
                        Xamarin.Essentials.Geolocation.Position = new Xamarin.Essentials.Location(Numero(lat), Numero(lon));
                        return "(GPS at " + Numero(lat).ToString(CultureInfo.InvariantCulture) + ", " + Numero(lon).ToString(CultureInfo.InvariantCulture) + ")";
                    }
                case "nfc":
                    if (string.IsNullOrEmpty(rest)) throw new ComandoException("nfc TEXT");
                    ((Plugin.NFC.NFCImplementation)Plugin.NFC.CrossNFC.Current).Touch(SinComillas(rest));
                    return "(NFC tag touched: " + SinComillas(rest) + ")";
                case "bluetooth":
                    {
                        bool on = rest.Equals("on", StringComparison.OrdinalIgnoreCase);
                        if (!on && !rest.Equals("off", StringComparison.OrdinalIgnoreCase)) throw new ComandoException("bluetooth on|off");
                        BluetoothAdapter.Enabled = on;
                        Plugin.BLE.CrossBluetoothLE.IsOn = on;
                        return "(Bluetooth " + (on ? "on" : "off") + ")";
                    }
                case "wait":
                    {
                        var seconds = string.IsNullOrEmpty(rest) ? 1 : Numero(rest);
                        Host?.AdvanceTime(TimeSpan.FromSeconds(seconds));
                        return null;
                    }
            }
            if (verb.Equals("open", StringComparison.OrdinalIgnoreCase))
            {
                // The launcher icon: a new activity in the same process (statics of the app stay, as on a phone).
                if (Host?.Application != null && !Host.Finished) throw new ComandoException("the app is already open");
                Arrancar();
                return null;
            }
            RequireApp();
            if (Host.Finished) throw new ComandoException("the app is closed: 'open' starts it again");
            if (verb.Equals("back", StringComparison.OrdinalIgnoreCase)) return Host.Back() ? null : "(the app left the screen)";
            NoAlert();
            switch (verb.ToLowerInvariant())
            {
                case "type": { var (name, text) = Partir(rest); return Escribir(name, SinComillas(text)); }
                case "done": return Terminar(rest);
                case "tap": return Tocar(SinComillas(rest));
                case "pick": { var (name, item) = Partir(rest); return Elegir(name, SinComillas(item)); }
                case "date": { var (name, date) = Partir(rest); return Fecha(name, date); }
                case "toggle": return Cambiar(rest);
                case "row": return Fila(rest);
                case "up":
                    {
                        // The navigation bar's back arrow pops the page without asking its OnBackButtonPressed, as on Android.
                        var nav = FlechaAtras(PaginaActual) ?? throw new ComandoException("there is no back arrow on this screen");
                        nav.PopAsync();
                        return null;
                    }
                case "menu":
                    {
                        var flyout = Host.FlyoutPage ?? throw new ComandoException("there is no side menu on this screen");
                        flyout.IsPresented = true;
                        return null;
                    }
            }
            throw new ComandoException("unknown command \"" + verb + "\". " + Ayuda);
        }

        static double Numero(string s)
        {
            if (!double.TryParse((s ?? "").Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                throw new ComandoException("not a number: " + s);
            return d;
        }

        void RequireApp()
        {
            if (Host?.Application == null) throw new ComandoException("the app is not running");
        }

        void NoAlert()
        {
            var alert = Host.Alerts.Pending.LastOrDefault();
            if (alert != null)
                throw new ComandoException("an alert is open (\"" + alert.Title + "\"): answer one of " + string.Join(", ", alert.Buttons.Select(b => "[" + b + "]")) + " first");
        }

        string Responder(string button)
        {
            if (Host?.Alerts.Pending.Count > 0)
            {
                try { Host.Answer(button); }
                catch (InvalidOperationException e) { throw new ComandoException(e.Message); }
                return null;
            }
            throw new ComandoException("no alert is open");
        }

        string Dedo(string rest)
        {
            var fp = Huella;
            if (fp?.Pending == null) throw new ComandoException("no fingerprint is being asked for");
            bool ok = rest.Equals("ok", StringComparison.OrdinalIgnoreCase);
            if (!ok && !rest.Equals("fail", StringComparison.OrdinalIgnoreCase)) throw new ComandoException("finger ok|fail");
            fp.Answer(ok);
            return null;
        }

        static bool Igual(string a, string b) =>
            a != null && b != null && string.Equals(Arbol.Unir(a)?.Trim(), Arbol.Unir(b)?.Trim(), StringComparison.OrdinalIgnoreCase);

        static bool IgualExacto(string a, string b) =>
            a != null && b != null && string.Equals(Arbol.Unir(a)?.Trim(), Arbol.Unir(b)?.Trim(), StringComparison.Ordinal);

        /// <summary>An input-like element by name (x:Name), else by placeholder/title.</summary>
        Nodo BuscarNodo<T>(string name, Func<T, string> alternativa = null) where T : Element
        {
            var nodes = Elementos().Where(n => n.Elemento is T).ToList();
            var found = nodes.FirstOrDefault(n => n.Elemento.StyleId == name)
                     ?? nodes.FirstOrDefault(n => Igual(n.Elemento.StyleId, name));
            if (found == null && alternativa != null)
                found = nodes.FirstOrDefault(n => IgualExacto(alternativa((T)n.Elemento), name)) ?? nodes.FirstOrDefault(n => Igual(alternativa((T)n.Elemento), name));
            return found;
        }

        static void Usable(Nodo n, string what)
        {
            if (!n.Habilitado) throw new ComandoException(what + " is disabled");
        }

        string Escribir(string name, string text)
        {
            if (string.IsNullOrEmpty(name)) throw new ComandoException("type NAME TEXT");
            var node = BuscarNodo<InputView>(name, v => (v as Entry)?.Placeholder ?? (v as Editor)?.Placeholder ?? (v as SearchBar)?.Placeholder)
                       ?? BuscarNodo<Stepper>(name) ?? BuscarNodo<Slider>(name)
                       ?? throw new ComandoException("no text box \"" + name + "\" on the screen");
            Usable(node, name);
            switch (node.Elemento)
            {
                case Entry en:
                    if (en.IsReadOnly) throw new ComandoException(name + " is read-only");
                    // The whole text is set at once, so TextChanged is raised once with all of it.
                    // A device's keyboard changes Text key by key.
                    en.Text = text;
                    break;
                case Editor ed:
                    if (ed.IsReadOnly) throw new ComandoException(name + " is read-only");
                    ed.Text = text;
                    break;
                case SearchBar sb:
                    // Typing in a search box ends with its search key.
                    sb.Text = text;
                    sb.OnSearchButtonPressed();
                    break;
                // The value is set directly, not reached in Increment steps as with the Stepper's
                // buttons or along a Slider's drag.
                case Stepper st: st.Value = Numero(text); break;
                case Slider sl: sl.Value = Numero(text); break;
                default: throw new ComandoException(name + " does not take text");
            }
            return null;
        }

        string Terminar(string name)
        {
            var node = BuscarNodo<InputView>(name) ?? throw new ComandoException("no text box \"" + name + "\" on the screen");
            Usable(node, name);
            switch (node.Elemento)
            {
                case Entry en: en.SendCompleted(); break;
                case Editor ed: ed.SendCompleted(); break;
                case SearchBar sb: sb.OnSearchButtonPressed(); break;
            }
            return null;
        }

        /// <summary>Nearest element (itself or a container) with a TapGestureRecognizer.</summary>
        static Element Tocable(Element e)
        {
            for (var p = e; p != null && !(p is Page); p = p.Parent) if (Arbol.Tocable(p)) return p;
            return null;
        }

        string Tocar(string target)
        {
            if (string.IsNullOrEmpty(target)) throw new ComandoException("tap TEXT-or-NAME");
            // "tap TEXT #N": the Nth button so called, in screen order (e.g. one printer button per row)
            int marca = target.LastIndexOf(" #", StringComparison.Ordinal);
            if (marca > 0 && int.TryParse(target.Substring(marca + 2), out int enesimo))
                return TocarEnesimo(target.Substring(0, marca).Trim(), enesimo);
            var nodes = Elementos();
            foreach (var zona in new[] { "popup", "page" })
            {
                var inZone = nodes.Where(n => n.Zona == zona).ToList();
                foreach (var exact in new[] { true, false })
                {
                    Func<string, string, bool> eq = exact ? IgualExacto : Igual;
                    // 1. a button by text or name
                    var button = inZone.FirstOrDefault(n => n.Elemento is Button b && (eq(b.Text, target) || eq(b.StyleId, target)))
                              ?? inZone.FirstOrDefault(n => n.Elemento is ImageButton && eq(n.Elemento.StyleId, target))
                              ?? inZone.FirstOrDefault(n => n.Elemento is Button b && string.IsNullOrEmpty(b.Text) && eq(Arbol.Archivo(b.ImageSource), target))
                              ?? inZone.FirstOrDefault(n => n.Elemento is ImageButton ib && eq(Arbol.Archivo(ib.Source), target));
                    if (button != null) return Pulsar(button);
                    // 2. a tappable element by name, or holding a label with this text
                    foreach (var n in inZone)
                    {
                        Element tappable = null;
                        if (eq(n.Elemento.StyleId, target)) tappable = Tocable(n.Elemento);
                        else if (n.Elemento is Label l && eq(Arbol.TextoDe(l), target)) tappable = Tocable(l);
                        if (tappable != null)
                        {
                            var node = inZone.FirstOrDefault(x => x.Elemento == tappable) ?? n;
                            return Pulsar(node, tappable);
                        }
                    }
                }
            }
            var page = PaginaActual;
            // Any toolbar item can be found and activated here, including secondary ones that
            // Android keeps behind the overflow menu.
            var item = page?.ToolbarItems.FirstOrDefault(t => IgualExacto(t.Text, target)) ?? page?.ToolbarItems.FirstOrDefault(t => Igual(t.Text, target));
            if (item != null)
            {
                if (!item.IsEnabled) throw new ComandoException(target + " is disabled");
                ((IMenuItemController)item).Activate();
                return null;
            }
            if (nodes.Any(n => Igual(n.Elemento.StyleId, target) || (n.Elemento is Label l && Igual(Arbol.TextoDe(l), target))))
                throw new ComandoException("\"" + target + "\" cannot be tapped");
            throw new ComandoException("nothing called \"" + target + "\" on the screen");
        }

        string TocarEnesimo(string target, int enesimo)
        {
            var botones = Elementos().Where(n => n.Elemento is Button b && (Igual(b.Text, target) || Igual(b.StyleId, target)
                || (string.IsNullOrEmpty(b.Text) && Igual(Arbol.Archivo(b.ImageSource), target)))).ToList();
            if (enesimo < 1 || enesimo > botones.Count)
                throw new ComandoException(botones.Count + " buttons called \"" + target + "\" on the screen");
            return Pulsar(botones[enesimo - 1]);
        }

        string Pulsar(Nodo node, Element tappable = null)
        {
            if (!node.Habilitado) throw new ComandoException("\"" + (node.Elemento.StyleId ?? (node.Elemento as Button)?.Text) + "\" is disabled");
            switch (tappable ?? node.Elemento)
            {
                // Only Clicked and the button's Command are sent; a touch on a device also raises
                // Pressed and Released.
                case Button b: b.SendClicked(); break;
                case ImageButton ib: ib.SendClicked(); break;
                case View v:
                    // Every tap recognizer fires once, whatever its NumberOfTapsRequired is; on a
                    // device, a recognizer that asks for two taps does not fire on one.
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) g.SendTapped(v);
                    break;
            }
            return null;
        }

        string Elegir(string name, string item)
        {
            var node = BuscarNodo<Picker>(name, p => p.Title) ?? throw new ComandoException("no picker \"" + name + "\" on the screen");
            Usable(node, name);
            var picker = (Picker)node.Elemento;
            var items = picker.Items.ToList();
            int index = items.FindIndex(i => IgualExacto(i, item));
            if (index < 0) index = items.FindIndex(i => Igual(i, item));
            if (index < 0 && int.TryParse(item, out var n) && n >= 1 && n <= items.Count) index = n - 1;
            if (index < 0) throw new ComandoException("picker " + name + " has no \"" + item + "\"; it has: " + string.Join(", ", items));
            picker.SelectedIndex = index;
            return null;
        }

        string Fecha(string name, string text)
        {
            // "date dd/MM/yyyy": the only date picker on the screen (one a page builds in code has no name).
            var pickers = Elementos().Where(n => n.Elemento is DatePicker).ToList();
            if (text == "" && pickers.Count == 1) (name, text) = (pickers[0].Elemento.StyleId, name);
            var node = BuscarNodo<DatePicker>(name) ?? throw new ComandoException("no date picker \"" + name + "\" on the screen");
            Usable(node, name);
            if (!DateTime.TryParseExact(text.Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new ComandoException("date " + name + " dd/MM/yyyy");
            ((DatePicker)node.Elemento).Date = date;
            return null;
        }

        string Cambiar(string name)
        {
            var switches = Elementos().Where(n => n.Elemento is Switch).ToList();
            // "toggle" alone: the only switch on the screen (it may have no name).
            var node = BuscarNodo<Switch>(name) ?? BuscarNodo<CheckBox>(name) ?? (name == "" && switches.Count == 1 ? switches[0] : null)
                       ?? throw new ComandoException("no switch \"" + name + "\" on the screen");
            Usable(node, name);
            if (node.Elemento is Switch sw) sw.IsToggled = !sw.IsToggled;
            else if (node.Elemento is CheckBox cb) cb.IsChecked = !cb.IsChecked;
            return null;
        }

        string Fila(string rest)
        {
            var (name, which) = Partir(rest);
            var lists = Elementos().Where(n => n.Elemento is ListView || n.Elemento is ItemsView).ToList();
            Nodo node;
            // "row N": the only list that is not inside another list's row (a carousel's cards may hold lists).
            var sueltas = lists.Where(n => !n.EnFila).ToList();
            if (which == "" && sueltas.Count == 1) { which = name; node = sueltas[0]; }
            else node = lists.FirstOrDefault(n => n.Elemento.StyleId == name) ?? lists.FirstOrDefault(n => Igual(n.Elemento.StyleId, name));
            if (node == null) throw new ComandoException("no list \"" + name + "\" on the screen (row LIST N)");
            Usable(node, "the list");
            if (node.Elemento is ListView lv)
            {
                var cells = Arbol.Celdas(lv);
                int i = Indice(which, cells.Select(Arbol.TextoDeCelda).ToList());
                if (!cells[i].IsEnabled) throw new ComandoException("row " + (i + 1) + " is disabled");
                lv.NotifyRowTapped(i, cells[i]);
                return null;
            }
            var iv = (ItemsView)node.Elemento;
            var items = (iv.ItemsSource as System.Collections.IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var texts = items.Select(it =>
            {
                var view = Arbol.VistaDe(iv, it);
                return view == null ? it?.ToString() : TextosDe(view);
            }).ToList();
            int k = Indice(which, texts);
            if (iv is CarouselView cv)
            {
                cv.CurrentItem = items[k];
                cv.Position = k;
            }
            else if (iv is SelectableItemsView sv) sv.SelectedItem = items[k];
            return null;
        }

        static string TextosDe(View view)
        {
            var page = new List<string>();
            void Walk(Element e)
            {
                if (e is VisualElement ve && !ve.IsVisible) return;
                if (e is Label l) page.Add(Arbol.TextoDe(l));
                foreach (var c in ((IElementController)e).LogicalChildren) Walk(c);
            }
            Walk(view);
            return string.Join(" | ", page.Where(t => !string.IsNullOrEmpty(t)));
        }

        static int Indice(string which, List<string> texts)
        {
            if (int.TryParse(which, out var n))
            {
                if (n < 1 || n > texts.Count) throw new ComandoException("there is no row " + n + " (rows 1.." + texts.Count + ")");
                return n - 1;
            }
            int i = texts.FindIndex(t => t != null && t.IndexOf(which, StringComparison.OrdinalIgnoreCase) >= 0);
            if (i < 0) throw new ComandoException("no row shows \"" + which + "\"");
            return i;
        }

        // ------------------------------------------------------------------ printer

        /// <summary>What the Bluetooth printers received (&lt;data&gt;/printer-*.bin), control bytes shown as &lt;1B&gt;.</summary>
        public string Impreso(string impresora = null)
        {
            var files = Directory.GetFiles(DataDir, "printer-*.bin").OrderBy(f => f, StringComparer.Ordinal).ToList();
            if (impresora != null) files = files.Where(f => Path.GetFileName(f) == "printer-" + impresora + ".bin").ToList();
            if (files.Count == 0) return "(nothing printed)";
            var sb = new StringBuilder();
            foreach (var f in files)
            {
                var bytes = File.ReadAllBytes(f);
                var name = Path.GetFileNameWithoutExtension(f).Substring("printer-".Length);
                if (impresora == null) sb.AppendLine("--- printer " + name + " (" + bytes.Length + " bytes) ---");
                sb.Append(ComoTexto(bytes));
                if (impresora == null && bytes.Length > 0 && bytes[bytes.Length - 1] != '\n') sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>Bytes as text: printable ASCII and line feeds as they are, any other byte as &lt;XX&gt;.</summary>
        public static string ComoTexto(byte[] bytes)
        {
            var sb = new StringBuilder();
            foreach (var b in bytes)
            {
                if (b == (byte)'\n') sb.Append('\n');
                else if (b >= 0x20 && b < 0x7F) sb.Append((char)b);
                else sb.Append('<').Append(b.ToString("X2")).Append('>');
            }
            return sb.ToString();
        }

        /// <summary>Removes what the printers received (the printer files).</summary>
        public void BorrarImpreso()
        {
            foreach (var f in Directory.GetFiles(DataDir, "printer-*.bin")) File.Delete(f);
        }

        // ------------------------------------------------------------------ end

        /// <summary>Ends this start (clears the app, restores the thread's SynchronizationContext).</summary>
        public void Dispose()
        {
            try { Headless.Shutdown(); }
            catch (Exception e) { Error(e); }
        }
    }
}
