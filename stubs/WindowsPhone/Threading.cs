// Part of the stand-in for the Windows Phone platform: the one UI thread (System.Windows.Threading): Dispatcher, DispatcherTimer, and the pump the phone runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using WindowsPhone.Host;

namespace System.Windows.Threading
{
    /// <summary>
    /// The phone's UI thread: work queued with BeginInvoke (from any thread) and timer ticks run
    /// on it, one at a time, while the phone pumps it (PhoneHost.Settle / PhoneHost.Wait).
    /// </summary>
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly object gate = new object();
        private readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> timers = new List<DispatcherTimer>();
        private Thread thread;
        private bool loadScheduled;
        // When the last queued work ran or a network request ended (Stopwatch ticks).
        private long lastActivity = Stopwatch.GetTimestamp();

        private Dispatcher() { }

        public bool CheckAccess() => thread == Thread.CurrentThread;

        public void BeginInvoke(Action a) => Post(a ?? throw new ArgumentNullException(nameof(a)));

        internal void BindToCurrentThread()
        {
            thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            Network.Watch();
        }

        internal void Post(Action a)
        {
            lock (gate)
            {
                queue.Enqueue(a);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>One load pass after the current work: Loaded for what entered the shown tree.</summary>
        internal void ScheduleLoad()
        {
            lock (gate)
            {
                if (loadScheduled) return;
                loadScheduled = true;
            }
            Post(() =>
            {
                lock (gate) loadScheduled = false;
                var root = Application.Current?.RootVisual;
                if (root != null) UIElement.RaiseLoaded(root);
            });
        }

        internal void Touch() { lock (gate) { lastActivity = Stopwatch.GetTimestamp(); Monitor.PulseAll(gate); } }

        /// <summary>
        /// Runs queued work and due timer ticks on the calling (UI) thread until the deadline, or,
        /// with quiet set, until no queued work has run and no network request has been open for
        /// that long. Timer ticks alone do not count as activity; what they start does.
        /// </summary>
        internal void Pump(TimeSpan maximum, TimeSpan? quiet)
        {
            long end = Stopwatch.GetTimestamp() + (long)(maximum.TotalSeconds * Stopwatch.Frequency);
            Touch();
            while (!PhoneHost.Closed)
            {
                Action work = null;
                lock (gate)
                {
                    if (queue.Count > 0)
                    {
                        work = queue.Dequeue();
                        lastActivity = Stopwatch.GetTimestamp();
                    }
                }
                if (work != null)
                {
                    Run(work);
                    continue;
                }
                DispatcherTimer due = NextTimer(out long dueAt);
                long now = Stopwatch.GetTimestamp();
                if (due != null && dueAt <= now)
                {
                    due.Fire(now);
                    continue;
                }
                if (now >= end) return;
                long wakeAt = end;
                if (due != null && dueAt < wakeAt) wakeAt = dueAt;
                lock (gate)
                {
                    if (queue.Count > 0) continue;
                    if (quiet.HasValue)
                    {
                        if (Network.Open > 0) lastActivity = now;
                        long quietEnd = lastActivity + (long)(quiet.Value.TotalSeconds * Stopwatch.Frequency);
                        if (now >= quietEnd) return;
                        if (quietEnd < wakeAt) wakeAt = quietEnd;
                    }
                    int ms = (int)Math.Max(1, Math.Min(200, (wakeAt - now) * 1000 / Stopwatch.Frequency));
                    Monitor.Wait(gate, ms);
                }
            }
        }

        private DispatcherTimer NextTimer(out long dueAt)
        {
            DispatcherTimer next = null;
            dueAt = long.MaxValue;
            foreach (var t in timers)
                if (t.due < dueAt) { dueAt = t.due; next = t; }
            return next;
        }

        /// <summary>Runs UI work; an exception goes to Application.UnhandledException and stderr, and the phone goes on.</summary>
        internal static void Run(Action work)
        {
            try { work(); }
            catch (Exception ex) { PhoneHost.ReportUnhandled(ex); }
        }

        private sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UI.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (UI.CheckAccess()) { d(state); return; }
                using var done = new ManualResetEventSlim();
                UI.Post(() => { try { d(state); } finally { done.Set(); } });
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Counts the HTTP requests in flight (through the runtime's HTTP diagnostics), so the phone waits for replies.</summary>
        private static class Network
        {
            private static int open;
            private static bool watching;
            public static int Open => Volatile.Read(ref open);

            public static void Watch()
            {
                if (watching) return;
                watching = true;
                DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
                {
                    if (listener.Name != "HttpHandlerDiagnosticListener") return;
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(ev =>
                    {
                        if (ev.Key == "System.Net.Http.Request") Interlocked.Increment(ref open);
                        else if (ev.Key == "System.Net.Http.Response")
                        {
                            if (Interlocked.Decrement(ref open) < 0) Interlocked.Exchange(ref open, 0);
                            UI.Touch();
                        }
                    }), name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
                }));
            }

            private sealed class Observer<T> : IObserver<T>
            {
                private readonly Action<T> next;
                public Observer(Action<T> next) { this.next = next; }
                public void OnNext(T value) => next(value);
                public void OnError(Exception error) { }
                public void OnCompleted() { }
            }
        }
    }

    /// <summary>Ticks on the UI thread, in real time, while the phone pumps it.</summary>
    public class DispatcherTimer
    {
        private TimeSpan interval;
        internal long due = long.MaxValue;

        public TimeSpan Interval
        {
            get => interval;
            set
            {
                if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(value));
                interval = value;
                if (IsEnabled) Restart(Stopwatch.GetTimestamp());
            }
        }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (!IsEnabled)
            {
                IsEnabled = true;
                Dispatcher.UI.timers.Add(this);
            }
            Restart(Stopwatch.GetTimestamp());
        }

        public void Stop()
        {
            if (!IsEnabled) return;
            IsEnabled = false;
            due = long.MaxValue;
            Dispatcher.UI.timers.Remove(this);
        }

        private void Restart(long now) => due = now + (long)(interval.TotalSeconds * Stopwatch.Frequency);

        internal void Fire(long now)
        {
            Restart(now);
            Dispatcher.Run(() => Tick?.Invoke(this, EventArgs.Empty));
        }
    }
}
