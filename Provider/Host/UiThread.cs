// The platform's stand-in: the one UI thread of the app. Posted work, timers and the app's awaits run here in order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Provider.Host
{
    /// <summary>
    /// One background thread runs every queued action in order. As a SynchronizationContext it
    /// makes awaits begun on it resume on it. It also counts queued work and in-flight HTTP
    /// requests, so that WaitIdle can tell when the app has gone quiet.
    /// </summary>
    public sealed class UiThread : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        /// <summary>
        /// pending counts the actions that are queued or running, and requests counts the HTTP
        /// requests between their Start and Stop events. lastWork is the timestamp of the last
        /// action that was not quiet, or of the last response.
        /// </summary>
        private int pending;
        private int requests;
        private long lastWork = Stopwatch.GetTimestamp();

        /// <summary>Exceptions that escaped the app's handlers (async void included).</summary>
        public readonly List<Exception> Errors = new List<Exception>();

        public UiThread()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
            thread = new Thread(() =>
            {
                // The thread installs itself as its own context, so the continuations of awaits
                // made on it are posted back to this queue.
                SetSynchronizationContext(this);
                // The loop blocks while the queue is empty and runs the actions one at a time in
                // queue order.
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    work();
                }
            }) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            // On the UI thread Send runs inline; from any other thread it blocks until the queue
            // has run the callback.
            if (IsCurrent) d(state); else Invoke(() => d(state));
        }

        /// <summary>
        /// Every copy is this same object, so all posts end up on the one queue.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Queues work; quiet work (timer ticks) does not count as activity for WaitIdle.</summary>
        public void Enqueue(Action work, bool quiet = false)
        {
            // pending rises before the action is queued and falls only after it has run, so
            // WaitIdle never sees zero while work is still waiting.
            Interlocked.Increment(ref pending);
            queue.Add(() =>
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // An escaping exception is logged and kept, and the thread carries on with the
                    // next action.
                    lock (Errors) Errors.Add(e);
                    Console.WriteLine("! " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
                }
                finally
                {
                    // The timestamp is updated before pending falls, so WaitIdle cannot see
                    // pending at zero together with a stale time.
                    if (!quiet) Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp());
                    Interlocked.Decrement(ref pending);
                }
            });
        }

        public T Invoke<T>(Func<T> func)
        {
            // Running inline on the UI thread avoids waiting on a queue that only this same thread
            // empties.
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>();
            Enqueue(() =>
            {
                // The result or the exception travels back through the task, so the caller gets
                // the exception rethrown and it is not added to Errors.
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        /// <summary>
        /// Waits until no work is queued, no HTTP request is in flight, and nothing ran for quietMs.
        /// </summary>
        public void WaitIdle(int quietMs, int maxMs = 60000)
        {
            var start = Stopwatch.GetTimestamp();
            // Polls every 20 ms, and after maxMs returns without error even while work is still
            // running. With quietMs at 250 and the last action ending at time t, it returns
            // between about t+250 and t+270 ms.
            while (Stopwatch.GetElapsedTime(start).TotalMilliseconds < maxMs)
            {
                var since = Stopwatch.GetElapsedTime(Interlocked.Read(ref lastWork)).TotalMilliseconds;
                if (Volatile.Read(ref pending) == 0 && Volatile.Read(ref requests) == 0 && since >= quietMs) return;
                Thread.Sleep(20);
            }
        }

        // HTTP requests in flight, counted from the runtime's own diagnostic events.
        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            // Only the HTTP handler's listener is followed, and its events arrive at the OnNext
            // below.
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref requests);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") { Interlocked.Decrement(ref requests); Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp()); }
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
    }
}
