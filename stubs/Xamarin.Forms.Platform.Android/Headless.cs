// Part of the stand-in for Xamarin.Forms.Platform.Android: what a real platform does around the pages, headless.
// Forms.Init prepares Xamarin.Forms; LoadApplication starts the app; page lifecycle (IsPlatformEnabled,
// SendAppearing/SendDisappearing) over MainPage, NavigationPage, FlyoutPage (MasterDetailPage), the modal stack and
// the Rg.Plugins.Popup stack; the back key; pushes outside a NavigationPage refused as Android does.
// The host (the phone stand-in, tests) reaches all of it through Headless.Current.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Settings and the current start of the headless Android platform.</summary>
    public static class Headless
    {
        /// <summary>Folder of the app's files (Application.Properties); null = the current directory.</summary>
        public static string DataFolder { get; set; }

        /// <summary>File name of Application.Properties inside DataFolder.</summary>
        public const string PropertiesFileName = "PropertyStore.forms";

        /// <summary>The platform of the last Forms.Init (null before the first).</summary>
        public static HeadlessHost Current { get; internal set; }

        /// <summary>
        /// Things outside Xamarin.Forms that wait for the user (a fingerprint request...): each returns how many
        /// handlers wait on it, so the pump does not wait for them. Kept across starts.
        /// </summary>
        public static List<Func<int>> UserWaitSources { get; } = new List<Func<int>>();

        internal static SynchronizationContext OriginalContext;
        internal static bool OriginalContextSaved;

        /// <summary>Ends the current start: clears the app, unsubscribes, restores the thread's SynchronizationContext.</summary>
        public static void Shutdown()
        {
            Current?.Stop();
            Current = null;
            if (OriginalContextSaved)
            {
                SynchronizationContext.SetSynchronizationContext(OriginalContext);
                OriginalContextSaved = false;
                OriginalContext = null;
            }
        }

        internal static void Init(global::Android.App.Activity activity)
        {
            Current?.Stop();
            if (!OriginalContextSaved)
            {
                OriginalContext = SynchronizationContext.Current;
                OriginalContextSaved = true;
            }
            var ui = new UiDispatcher();
            SynchronizationContext.SetSynchronizationContext(ui);
            var services = new HeadlessPlatformServices(ui);
            Device.PlatformServices = services;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            Ticker.SetDefault(null);
            var folder = DataFolder ?? Directory.GetCurrentDirectory();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
            DependencyService.RegisterSingleton<IDeserializer>(new FilePropertiesStore(Path.Combine(folder, PropertiesFileName)));
            Current = new HeadlessHost(ui, services, activity);
            Current.Begin();
        }
    }

    /// <summary>One start of the app on the headless platform.</summary>
    public sealed class HeadlessHost
    {
        readonly HeadlessPlatformServices _services;
        readonly HeadlessNavigation _navigation = new HeadlessNavigation();
        readonly HashSet<Element> _hooked = new HashSet<Element>();
        readonly HashSet<PopupPage> _parentSetByUs = new HashSet<PopupPage>();
        List<Page> _visible = new List<Page>();
        bool _stopped;

        internal HeadlessHost(UiDispatcher ui, HeadlessPlatformServices services, global::Android.App.Activity activity)
        {
            Dispatcher = ui;
            _services = services;
            Activity = activity;
            Alerts = new AlertHost(ui);
            _navigation.Changed = Sync;
            ui.UserWaits = () => Alerts.Pending.Count + Headless.UserWaitSources.Sum(s => { try { return s(); } catch { return 0; } });
        }

        public UiDispatcher Dispatcher { get; }
        public global::Android.App.Activity Activity { get; }
        public Application Application { get; private set; }
        public AlertHost Alerts { get; }

        /// <summary>True once the app asked to quit or the back key left it (the activity finished).</summary>
        public bool Finished => _services.QuitRequested || (Activity?.IsFinishing ?? false);

        /// <summary>Open Rg popups, bottom first.</summary>
        public IReadOnlyList<PopupPage> Popups => PopupNavigation.Instance.PopupStack.ToList();

        public PopupPage TopPopup => Popups.LastOrDefault();

        /// <summary>The page the user looks at under any popup: the innermost page of the top modal or MainPage.</summary>
        public Page CurrentPage
        {
            get
            {
                var root = _navigation.ModalStack.LastOrDefault() ?? Application?.MainPage;
                return Innermost(root);
            }
        }

        /// <summary>The FlyoutPage (MasterDetailPage) shown, if any.</summary>
        public FlyoutPage FlyoutPage => _visible.OfType<FlyoutPage>().LastOrDefault();

        static Page Innermost(Page page)
        {
            while (true)
            {
                switch (page)
                {
                    case NavigationPage nav when nav.CurrentPage != null: page = nav.CurrentPage; continue;
                    case FlyoutPage flyout when flyout.Detail != null:
                        if (flyout.IsPresented && flyout.Flyout != null) return Innermost(flyout.Flyout);
                        page = flyout.Detail; continue;
                    case IPageContainer<Page> container when container.CurrentPage != null && container.CurrentPage != page:
                        page = container.CurrentPage; continue;
                    default: return page;
                }
            }
        }

        internal void Begin()
        {
            Alerts.Subscribe();
            PopupNavigation.Instance.Pushed += OnPopupChanged;
            PopupNavigation.Instance.Popped += OnPopupChanged;
        }

        internal void Stop()
        {
            if (_stopped) return;
            _stopped = true;
            Alerts.Unsubscribe();
            PopupNavigation.Instance.Pushed -= OnPopupChanged;
            PopupNavigation.Instance.Popped -= OnPopupChanged;
            if (Application != null)
            {
                Application.PropertyChanged -= OnAppPropertyChanged;
                Application.ModalPushed -= OnModal;
                Application.ModalPopped -= OnModal;
                Application.DescendantAdded -= OnDescendantAdded;
            }
            foreach (var e in _hooked) if (e is Page p) p.PropertyChanged -= OnContainerPropertyChanged;
            _hooked.Clear();
            // Popups left open by this start would show over the next one: close them quietly.
            for (int i = 0; i < 100 && PopupNavigation.Instance.PopupStack.Count > 0; i++)
            {
                try { PopupNavigation.Instance.PopAsync(false); } catch { break; }
            }
            Dispatcher.UserWaits = null;
            try { Dispatcher.RunUntilIdle(TimeSpan.FromSeconds(1)); } catch { }
            Application.ClearCurrent();
            Application = null;
            _visible.Clear();
        }

        /// <summary>What LoadApplication does: start the app and show its MainPage (and any popup already pushed).</summary>
        internal void Load(Application app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            if (Application != null) throw new InvalidOperationException("LoadApplication was called already in this start.");
            Application = app;
            Application.Current = app;
            app.NavigationProxy.Inner = _navigation;
            app.PropertyChanged += OnAppPropertyChanged;
            app.ModalPushed += OnModal;
            app.ModalPopped += OnModal;
            app.DescendantAdded += OnDescendantAdded;
            Hook(app.MainPage);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                if (popup.Parent == null)
                {
                    popup.Parent = app;
                    _parentSetByUs.Add(popup);
                }
                Hook(popup);
            }
            app.SendStart();
            Sync();
        }

        void OnAppPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Hook(Application?.MainPage);
                Sync();
            }
        }

        void OnModal(object sender, EventArgs e) => Sync();

        void OnDescendantAdded(object sender, ElementEventArgs e) => Hook(e.Element);

        void OnContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentPage": case "Detail": case "Flyout": case "Master":
                    Hook(sender as Element);
                    Sync();
                    break;
            }
        }

        void OnPopupChanged(object sender, PopupNavigationEventArgs e)
        {
            var page = e.Page;
            if (page != null)
            {
                bool open = PopupNavigation.Instance.PopupStack.Contains(page);
                if (open && page.Parent == null && Application != null)
                {
                    // As on Android, an open popup belongs to the application (resources, DisplayAlert).
                    page.Parent = Application;
                    _parentSetByUs.Add(page);
                }
                if (!open && _parentSetByUs.Remove(page) && page.Parent == Application) page.Parent = null;
                Hook(page);
            }
            Sync();
        }

        /// <summary>Subscribes to the page containers in an element's tree (pushes, detail changes, tab changes).</summary>
        void Hook(Element element)
        {
            if (element == null) return;
            if (element is NavigationPage || element is FlyoutPage || element is IPageContainer<Page>)
            {
                if (_hooked.Add(element)) ((Page)element).PropertyChanged += OnContainerPropertyChanged;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList()) Hook(child);
            if (element is FlyoutPage f)
            {
                Hook(f.Flyout);
                Hook(f.Detail);
            }
        }

        List<Page> ComputeVisible()
        {
            var result = new List<Page>();
            if (Application == null) return result;
            var root = _navigation.ModalStack.LastOrDefault() ?? Application.MainPage;
            Expand(root, result);
            foreach (var popup in PopupNavigation.Instance.PopupStack) Expand(popup, result);
            return result;
        }

        static void Expand(Page page, List<Page> result)
        {
            if (page == null || result.Contains(page)) return;
            result.Add(page);
            switch (page)
            {
                case NavigationPage nav: Expand(nav.CurrentPage, result); break;
                case FlyoutPage flyout: Expand(flyout.Flyout, result); Expand(flyout.Detail, result); break;
                case IPageContainer<Page> container: Expand(container.CurrentPage, result); break;
            }
        }

        /// <summary>
        /// Brings the pages' lifecycle up to date: pages no longer shown get Disappearing (innermost first), shown pages
        /// get IsPlatformEnabled (releasing queued alerts), newly shown pages get Appearing.
        /// </summary>
        public void Sync()
        {
            if (_stopped) return;
            var now = ComputeVisible();
            var before = _visible;
            _visible = now; // set first: a handler below may change the pages again (nested Sync)
            foreach (var page in before.Except(now).Reverse().ToList()) page.SendDisappearing();
            foreach (var page in now.Where(p => _visible.Contains(p)).ToList()) page.IsPlatformEnabled = true;
            foreach (var page in now.Except(before).ToList())
                if (_visible.Contains(page)) page.SendAppearing();
        }

        /// <summary>Runs the UI thread until idle and brings the page lifecycle up to date (again until stable).</summary>
        public void Pump(TimeSpan? timeout = null)
        {
            var errors = new List<Exception>();
            for (int i = 0; i < 10; i++)
            {
                try { Dispatcher.RunUntilIdle(timeout); }
                catch (AggregateException e) { errors.AddRange(e.InnerExceptions); }
                catch (TimeoutException) { throw; }
                catch (Exception e) { errors.Add(e); }
                var before = _visible.ToList();
                try { Sync(); } catch (Exception e) { errors.Add(e); }
                if (before.SequenceEqual(_visible)) break;
            }
            if (errors.Count == 1) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1) throw new AggregateException(errors);
        }

        /// <summary>Moves the virtual clock (timers fire) and pumps.</summary>
        public void AdvanceTime(TimeSpan span)
        {
            Dispatcher.AdvanceTime(span);
            Sync();
        }

        /// <summary>Presses a button of the top pending alert.</summary>
        public HeadlessAlert Answer(string button) => Alerts.Answer(button);

        /// <summary>
        /// The hardware back key: a pending alert (dismissed as cancelled), else the top popup (closed when its OnBackButtonPressed returns false), else an open side
        /// menu (closed), else the top modal page (popped likewise), else MainPage (a NavigationPage pops). When nothing handles it the activity finishes
        /// (the app leaves the screen). Returns false in that last case.
        /// </summary>
        public bool Back()
        {
            if (Alerts.Dismiss() != null) return true;
            var popup = TopPopup;
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopupNavigation.Instance.PopAsync();
                return true;
            }
            var drawer = FlyoutPage;
            if (drawer != null && drawer.IsPresented)
            {
                // An open side menu (drawer) closes first, as the Android drawer does.
                drawer.IsPresented = false;
                return true;
            }
            var modal = _navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) Application.NavigationProxy.PopModalAsync();
                return true;
            }
            var main = Application?.MainPage;
            if (main != null && main.SendBackButtonPressed()) return true;
            Activity?.Finish();
            Application?.SendSleep();
            return false;
        }
    }

    /// <summary>
    /// The navigation the platform gives the application: keeps the modal stack, and refuses page pushes outside a
    /// NavigationPage as Xamarin.Forms on Android does.
    /// </summary>
    sealed class HeadlessNavigation : INavigation
    {
        const string NotSupported = "{0} is not supported globally on Android, please use a NavigationPage.";
        readonly List<Page> _modal = new List<Page>();
        internal Action Changed;

        public IReadOnlyList<Page> ModalStack => _modal.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException(string.Format(NotSupported, "InsertPageBefore"));
        public Task<Page> PopAsync() => throw new InvalidOperationException(string.Format(NotSupported, "PopAsync"));
        public Task<Page> PopAsync(bool animated) => PopAsync();
        public Task PopToRootAsync() => throw new InvalidOperationException(string.Format(NotSupported, "PopToRootAsync"));
        public Task PopToRootAsync(bool animated) => PopToRootAsync();
        public Task PushAsync(Page page) => throw new InvalidOperationException(string.Format(NotSupported, "PushAsync"));
        public Task PushAsync(Page page, bool animated) => PushAsync(page);
        public void RemovePage(Page page) => throw new InvalidOperationException(string.Format(NotSupported, "RemovePage"));

        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modal.Count == 0) throw new InvalidOperationException("PopModalAsync failed because the ModalStack is empty.");
            var page = _modal[_modal.Count - 1];
            _modal.RemoveAt(_modal.Count - 1);
            return Task.FromResult(page);
        }

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        public Task PushModalAsync(Page page, bool animated)
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            _modal.Add(page);
            return Task.CompletedTask;
        }
    }
}
