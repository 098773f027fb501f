// Stand-in for the device's main (UI) thread: one thread whose SynchronizationContext runs posted,
// delayed and awaited work in order. The device pumps it; everything the app does runs on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs
{
    public sealed class MainLooper : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly List<(DateTime at, long seq, SendOrPostCallback cb, object state)> _queue = new();
        long _seq;
        public Thread Thread { get; }
        readonly AutoResetEvent _wake = new AutoResetEvent(false);
        Exception _failure;

        public MainLooper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        public override void Post(SendOrPostCallback d, object state) => PostAt(DateTime.Now, d, state);

        public void PostAt(DateTime at, SendOrPostCallback d, object state)
        {
            lock (_lock) { _queue.Add((at, _seq++, d, state)); }
            _wake.Set();
        }

        public void Post(Action action, int delayMs = 0) => PostAt(DateTime.Now.AddMilliseconds(delayMs), _ => action(), null);

        /// <summary>
        /// Unlike the base SynchronizationContext, which runs the callback on the caller's thread,
        /// this queues it to the main thread and blocks until it has run.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public T Run<T>(Func<T> f) { T r = default; Send(_ => r = f(), null); return r; }
        public void Run(Action a) => Send(_ => a(), null);

        /// <summary>Lets queued work run for the given time (work due later stays queued).</summary>
        public void Pump(int ms)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < until) Thread.Sleep(5);
            Idle();
            if (_failure != null) { var f = _failure; _failure = null; System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(f).Throw(); }
        }

        /// <summary>Waits until nothing due now is queued.</summary>
        public void Idle()
        {
            for (int i = 0; i < 2000; i++)
            {
                bool due;
                lock (_lock) { due = _queue.Exists(q => q.at <= DateTime.Now); }
                if (!due) { Run(() => { }); lock (_lock) { if (!_queue.Exists(q => q.at <= DateTime.Now)) return; } }
                Thread.Sleep(2);
            }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (DateTime at, long seq, SendOrPostCallback cb, object state) next = default;
                bool found = false;
                int wait = 50;
                lock (_lock)
                {
                    var now = DateTime.Now;
                    int best = -1;
                    for (int i = 0; i < _queue.Count; i++)
                        if (_queue[i].at <= now && (best < 0 || _queue[i].at < _queue[best].at || (_queue[i].at == _queue[best].at && _queue[i].seq < _queue[best].seq)))
                            best = i;
                    if (best >= 0) { next = _queue[best]; _queue.RemoveAt(best); found = true; }
                    else if (_queue.Count > 0)
                    {
                        var soonest = DateTime.MaxValue;
                        foreach (var q in _queue) if (q.at < soonest) soonest = q.at;
                        wait = Math.Max(1, Math.Min(50, (int)(soonest - now).TotalMilliseconds));
                    }
                }
                if (!found) { _wake.WaitOne(wait); continue; }
                // Work that throws is logged, and only its first exception is kept for the next
                // Pump to rethrow while the loop goes on; on Android such an exception ends the
                // app.
                try { next.cb(next.state); }
                catch (Exception e) { Console.Error.WriteLine("main thread: " + e); _failure ??= e; }
            }
        }
    }
}
