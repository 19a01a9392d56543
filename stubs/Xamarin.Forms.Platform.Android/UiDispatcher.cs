// Part of the stand-in for Xamarin.Forms.Platform.Android: the phone's "main thread". A single-thread
// SynchronizationContext that queues posts, counts running async void handlers, pumps until idle and keeps a
// virtual clock for Device.StartTimer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class UiDispatcher : SynchronizationContext
    {
        readonly object _gate = new object();
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);
        readonly List<(TimeSpan Due, long Seq, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(TimeSpan, long, TimeSpan, Func<bool>)>();
        readonly List<Exception> _errors = new List<Exception>();
        readonly int _threadId;
        int _running;   // async void handlers started and not yet finished
        int _settled;   // of those, how many were found waiting on something that never posts back (not waited for again)
        long _seq;

        public UiDispatcher()
        {
            _threadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>How many handlers are awaiting the user (pending alerts, a fingerprint request...): not waited for.</summary>
        public Func<int> UserWaits { get; set; }

        /// <summary>Real time the pump waits for a post while handlers still run before it calls them waiting (default 3 s).</summary>
        public TimeSpan QuietLimit { get; set; } = TimeSpan.FromSeconds(3);

        /// <summary>Longest RunUntilIdle may take before a TimeoutException (default 30 s).</summary>
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>The virtual time (starts at zero; moved by AdvanceTime).</summary>
        public TimeSpan Now { get; private set; }

        public bool IsOnUiThread => Environment.CurrentManagedThreadId == _threadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_gate) _queue.Enqueue((d, state));
            _signal.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsOnUiThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) throw error;
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref _running);

        public override void OperationCompleted()
        {
            var running = Interlocked.Decrement(ref _running);
            lock (_gate) if (_settled > running) _settled = Math.Max(0, running);
            _signal.Set();
        }

        /// <summary>Queues a callback on the virtual clock (Device.StartTimer): it runs while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (interval < TimeSpan.Zero) interval = TimeSpan.Zero;
            lock (_gate) _timers.Add((Now + interval, ++_seq, interval, callback));
        }

        bool TryDequeue(out (SendOrPostCallback Callback, object State) item)
        {
            lock (_gate)
            {
                if (_queue.Count > 0) { item = _queue.Dequeue(); return true; }
            }
            item = default;
            return false;
        }

        void Execute(SendOrPostCallback callback, object state)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try { callback(state); }
            catch (Exception e) { lock (_errors) _errors.Add(e); }
            finally { SetSynchronizationContext(previous); }
        }

        /// <summary>
        /// Runs what is queued until nothing is left and no async handler is still working (those waiting for the
        /// user, or silent for QuietLimit, do not count). Exceptions thrown by the callbacks are rethrown at the end
        /// (one, or an AggregateException).
        /// </summary>
        public void RunUntilIdle(TimeSpan? timeout = null)
        {
            var deadline = DateTime.UtcNow + (timeout ?? DefaultTimeout);
            while (true)
            {
                if (TryDequeue(out var item))
                {
                    Execute(item.Callback, item.State);
                    continue;
                }
                int users = 0;
                try { users = UserWaits?.Invoke() ?? 0; } catch { }
                int working;
                lock (_gate) working = Volatile.Read(ref _running) - _settled - users;
                if (working <= 0) break;
                var remaining = deadline - DateTime.UtcNow;
                if (remaining <= TimeSpan.Zero)
                    throw new TimeoutException("The UI thread did not become idle: " + working + " async handler(s) still running.");
                if (!_signal.WaitOne(remaining < QuietLimit ? remaining : QuietLimit))
                {
                    if (remaining < QuietLimit) continue; // the deadline check throws
                    lock (_gate) _settled = Math.Max(0, Volatile.Read(ref _running) - users);
                    break;
                }
            }
            ThrowErrors();
        }

        /// <summary>Exceptions collected by the pump and not thrown yet, removed.</summary>
        public List<Exception> TakeErrors()
        {
            lock (_errors)
            {
                var list = _errors.ToList();
                _errors.Clear();
                return list;
            }
        }

        void ThrowErrors()
        {
            var errors = TakeErrors();
            if (errors.Count == 1) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1) throw new AggregateException(errors);
        }

        /// <summary>For a host-side await: pumps until the task ends and returns its result.</summary>
        public T Run<T>(Func<Task<T>> work, TimeSpan? timeout = null)
        {
            Task<T> task = null;
            Run(() => task = work(), timeout);
            return task.GetAwaiter().GetResult();
        }

        public void Run(Func<Task> work, TimeSpan? timeout = null)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            Task task;
            try { task = work(); }
            finally { SetSynchronizationContext(previous); }
            var deadline = DateTime.UtcNow + (timeout ?? DefaultTimeout);
            while (true)
            {
                RunUntilIdle(deadline - DateTime.UtcNow);
                if (task.IsCompleted) break;
                var remaining = deadline - DateTime.UtcNow;
                if (remaining <= TimeSpan.Zero) throw new TimeoutException("The task did not complete.");
                _signal.WaitOne(remaining < TimeSpan.FromMilliseconds(100) ? remaining : TimeSpan.FromMilliseconds(100));
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>Moves the virtual clock: due timers fire in order (pumping after each); true re-arms them.</summary>
        public void AdvanceTime(TimeSpan span)
        {
            var target = Now + span;
            var errors = new List<Exception>();
            while (true)
            {
                (TimeSpan Due, long Seq, TimeSpan Interval, Func<bool> Callback) next;
                lock (_gate)
                {
                    var due = _timers.Where(t => t.Due <= target).OrderBy(t => t.Due).ThenBy(t => t.Seq).ToList();
                    if (due.Count == 0) break;
                    next = due[0];
                    _timers.Remove(next);
                }
                if (next.Due > Now) Now = next.Due;
                bool again = false;
                Execute(_ => again = next.Callback(), null);
                if (again) lock (_gate) _timers.Add((Now + (next.Interval > TimeSpan.Zero ? next.Interval : TimeSpan.FromMilliseconds(1)), ++_seq, next.Interval, next.Callback));
                try { RunUntilIdle(); } catch (Exception e) { errors.Add(e); }
            }
            Now = target;
            try { RunUntilIdle(); } catch (Exception e) { errors.Add(e); }
            if (errors.Count == 1) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(errors[0]).Throw();
            if (errors.Count > 1) throw new AggregateException(errors);
        }
    }
}
