// Part of the stand-in for Xamarin.Forms.Platform.Android: DisplayAlert / DisplayActionSheet / DisplayPromptAsync
// reach the platform through MessagingCenter; here they wait as pending alerts until the host answers one of
// their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public enum AlertKind { Alert, ActionSheet, Prompt }

    /// <summary>An alert, action sheet or prompt the app showed.</summary>
    public sealed class HeadlessAlert
    {
        internal Action<string> Complete;

        public AlertKind Kind { get; internal set; }
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>Alert: accept button (null for a one-button alert). Prompt: accept button.</summary>
        public string Accept { get; internal set; }
        public string Cancel { get; internal set; }
        /// <summary>Action sheet only.</summary>
        public string Destruction { get; internal set; }
        /// <summary>Prompt only: its placeholder and initial text.</summary>
        public string Placeholder { get; internal set; }
        public string InitialValue { get; internal set; }
        /// <summary>The buttons in screen order.</summary>
        public IReadOnlyList<string> Buttons { get; internal set; }
        public bool IsAnswered { get; internal set; }
        /// <summary>The button pressed (for a prompt accepted with text: the text).</summary>
        public string Answer { get; internal set; }

        public override string ToString() =>
            Kind + ": " + Title + (string.IsNullOrEmpty(Message) ? "" : " - " + Message) + " [" + string.Join(" | ", Buttons) + "]";
    }

    /// <summary>Receives the alert messages of Xamarin.Forms pages and keeps them until answered.</summary>
    public sealed class AlertHost
    {
        readonly UiDispatcher _ui;
        readonly List<HeadlessAlert> _pending = new List<HeadlessAlert>();

        internal AlertHost(UiDispatcher ui) { _ui = ui; }

        /// <summary>Shown and not answered yet, oldest first (the last one is on top).</summary>
        public IReadOnlyList<HeadlessAlert> Pending => _pending.ToList();

        internal void Subscribe()
        {
            // The subscriber is this host, kept in a static (Headless.Current): MessagingCenter holds it weakly.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, a) =>
                Add(new HeadlessAlert
                {
                    Kind = AlertKind.Alert, Page = page, Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel,
                    Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    Complete = answer => a.SetResult(a.Accept != null && answer == a.Accept),
                }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, a) =>
                Add(new HeadlessAlert
                {
                    Kind = AlertKind.ActionSheet, Page = page, Title = a.Title, Cancel = a.Cancel, Destruction = a.Destruction,
                    Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Cancel }).Where(b => b != null).ToList(),
                    Complete = answer => a.SetResult(answer),
                }));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, a) =>
                Add(new HeadlessAlert
                {
                    Kind = AlertKind.Prompt, Page = page, Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel,
                    Placeholder = a.Placeholder, InitialValue = a.InitialValue,
                    Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(),
                    Complete = answer => a.SetResult(answer),
                }));
        }

        internal void Unsubscribe()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        void Add(HeadlessAlert alert) => _pending.Add(alert);

        /// <summary>
        /// Presses a button of the top pending alert (case-insensitive). For a prompt, any other text is taken as the
        /// text typed and accepted; the cancel button gives null. Returns the alert answered.
        /// </summary>
        public HeadlessAlert Answer(string button)
        {
            var alert = _pending.LastOrDefault() ?? throw new InvalidOperationException("No alert is waiting for an answer.");
            Reply(alert, button);
            return alert;
        }

        /// <summary>Answers one alert. The answer is posted, like a click arriving later: the awaiting code resumes on the next pump.</summary>
        public void Reply(HeadlessAlert alert, string button)
        {
            if (alert.IsAnswered) throw new InvalidOperationException("The alert was answered already.");
            string match = alert.Buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.Ordinal))
                        ?? alert.Buttons.FirstOrDefault(b => string.Equals(b?.Trim(), button?.Trim(), StringComparison.OrdinalIgnoreCase));
            string result;
            if (alert.Kind == AlertKind.Prompt)
            {
                if (match != null && match == alert.Cancel) result = null;
                else if (match != null && match == alert.Accept) result = alert.InitialValue ?? "";
                else result = button;
                alert.Answer = match ?? button;
            }
            else
            {
                if (match == null)
                    throw new InvalidOperationException("The alert \"" + alert.Title + "\" has no button \"" + button + "\"; it has: " + string.Join(", ", alert.Buttons));
                result = match;
                alert.Answer = match;
            }
            alert.IsAnswered = true;
            _pending.Remove(alert);
            _ui.Post(_ => alert.Complete(result), null);
        }

        /// <summary>
        /// The back key on the top pending alert: it closes as cancelled (an alert gives false, an action sheet its
        /// cancel button, a prompt null). Returns the alert, or null when none is pending.
        /// </summary>
        public HeadlessAlert Dismiss()
        {
            var alert = _pending.LastOrDefault();
            if (alert == null) return null;
            alert.IsAnswered = true;
            alert.Answer = alert.Cancel;
            _pending.Remove(alert);
            string result = alert.Kind == AlertKind.ActionSheet ? alert.Cancel : null;
            _ui.Post(_ => alert.Complete(result), null);
            return alert;
        }

        internal void Clear() => _pending.Clear();
    }
}
