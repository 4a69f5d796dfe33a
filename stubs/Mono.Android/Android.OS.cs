// Stand-in for Mono.Android's Android.OS (see Java.cs): the simulated phone's version, its storage folder and the
// main thread's message loop.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Keeps the simulated phone's version, storage path and main-thread message loop. Bundle has
    /// an empty body here, unlike Android's, which stores keyed values.
    /// </summary>
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        P = 28,
        Q = 29,
        S = 31,
        Tiramisu = 33,
    }

    public static class Build
    {
        /// <summary>
        /// SdkInt can be set here, unlike Android's, which is read-only.
        /// </summary>
        public static class VERSION
        {
            /// <summary>The simulated phone runs Android 13.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        /// <summary>The phone's shared storage: "sdcard" in the host's data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(System.IO.Path.Combine(Android.App.Instrumentation.Current.DataDirectory, "sdcard"));
    }

    /// <summary>A thread's message loop. The host makes its main thread the main looper and runs Loop;
    /// work posted from any thread (and every await on the main thread) runs there in order.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        readonly List<(long Due, long Seq, Action Work)> _queue = new List<(long, long, Action)>();
        long _seq;
        bool _quit;
        bool _busy;

        Looper(Thread thread) { Thread = thread; }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public static Looper MyLooper() => MainLooper != null && MainLooper.Thread == Thread.CurrentThread ? MainLooper : null;

        /// <summary>Makes the calling thread the main thread, with a synchronization context that posts to it.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper = new Looper(Thread.CurrentThread);
            SynchronizationContext.SetSynchronizationContext(new LooperContext(MainLooper));
        }

        /// <summary>Runs the main looper's messages until Quit.</summary>
        public static void Loop()
        {
            // This always runs the main looper, whatever thread calls it, unlike Android, which
            // runs the calling thread's own looper.
            Looper looper = MainLooper;
            while (true)
            {
                Action work = null;
                lock (looper._queue)
                {
                    looper._busy = false;
                    while (!looper._quit)
                    {
                        long now = Environment2.Now;
                        int next = looper.NextIndex();
                        if (next >= 0 && looper._queue[next].Due <= now)
                        {
                            work = looper._queue[next].Work;
                            looper._queue.RemoveAt(next);
                            looper._busy = true;
                            break;
                        }
                        int wait = next < 0 ? Timeout.Infinite : (int)Math.Min(int.MaxValue, looper._queue[next].Due - now);
                        Monitor.Wait(looper._queue, wait);
                    }
                    if (looper._quit) return;
                }
                work();
            }
        }

        /// <summary>True when nothing is running and no message is due now.</summary>
        public bool IsIdle
        {
            get
            {
                lock (_queue)
                {
                    int next = NextIndex();
                    return !_busy && (next < 0 || _queue[next].Due > Environment2.Now);
                }
            }
        }

        public void Quit()
        {
            lock (_queue)
            {
                // This stops the main looper, unlike Android, which refuses to quit the main
                // thread's looper; messages still queued never run.
                _quit = true;
                Monitor.PulseAll(_queue);
            }
        }

        internal void Enqueue(Action work, long delayMillis)
        {
            lock (_queue)
            {
                _queue.Add((Environment2.Now + Math.Max(0, delayMillis), _seq++, work));
                Monitor.PulseAll(_queue);
            }
        }

        int NextIndex()
        {
            int best = -1;
            for (int i = 0; i < _queue.Count; i++)
            {
                if (best < 0 || _queue[i].Due < _queue[best].Due || (_queue[i].Due == _queue[best].Due && _queue[i].Seq < _queue[best].Seq))
                    best = i;
            }
            return best;
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperContext(Looper looper) { _looper = looper; }

            public override void Post(SendOrPostCallback d, object state) => _looper.Enqueue(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == _looper.Thread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Enqueue(() => { try { d(state); } finally { done.Set(); } }, 0);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }

        static class Environment2
        {
            static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

            public static long Now => Clock.ElapsedMilliseconds;
        }
    }

    /// <summary>Posts work to a looper's thread.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        public Handler(Looper looper) { _looper = looper ?? throw new ArgumentNullException(nameof(looper)); }

        public bool Post(Action action)
        {
            _looper.Enqueue(action, 0);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(action, delayMillis);
            return true;
        }
    }
}
