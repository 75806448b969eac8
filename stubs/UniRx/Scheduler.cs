// Stand-in for UniRx's schedulers: MainThread runs queued and timed work on EngineLoop's frames
// against game time (MainThreadIgnoreTimeScale against unscaled time), so tests step time;
// ThreadPool runs work due now on the thread pool and timed work by the engine's unscaled clock.
// The app sees only UniRx's IScheduler; the stand-ins hand System.Reactive's on (AsRx).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;
using RxIScheduler = System.Reactive.Concurrency.IScheduler;

namespace UniRx
{
    public interface IScheduler
    {
        DateTimeOffset Now { get; }
    }

    /// <summary>One of System.Reactive's schedulers seen as UniRx's.</summary>
    internal sealed class RxSchedulerRef : IScheduler
    {
        internal readonly RxIScheduler Inner;

        internal RxSchedulerRef(RxIScheduler inner)
        {
            Inner = inner;
        }

        public DateTimeOffset Now
        {
            get { return Inner.Now; }
        }
    }

    internal sealed class FrameScheduler : IScheduler, RxIScheduler, ISchedulerPeriodic
    {
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        sealed class Item
        {
            public double Due;
            public long Seq;
            public System.Action Run;
            public bool Cancelled;
        }

        readonly bool unscaled;
        readonly List<Item> items = new List<Item>();
        long seq;

        internal FrameScheduler(bool unscaled)
        {
            this.unscaled = unscaled;
            EngineLoop.AfterUpdate += Tick;
            EngineLoop.ResetHooks += () =>
            {
                lock (items) items.Clear();
            };
        }

        double Clock
        {
            get { return unscaled ? Time.unscaledTime : Time.time; }
        }

        public DateTimeOffset Now
        {
            get { return Epoch.AddSeconds(Clock); }
        }

        Item Add(double due, System.Action run)
        {
            // Work is queued from other threads too (ObserveOnMainThread after thread-pool work).
            lock (items)
            {
                var item = new Item { Due = due, Seq = seq++, Run = run };
                items.Add(item);
                return item;
            }
        }

        public IDisposable Schedule<TState>(TState state, Func<RxIScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxIScheduler, TState, IDisposable> action)
        {
            var inner = new SerialDisposable();
            Item item = null;
            item = Add(Clock + Math.Max(0, dueTime.TotalSeconds), () => inner.Disposable = action(this, state));
            return Disposable.Create(() =>
            {
                item.Cancelled = true;
                inner.Dispose();
            });
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxIScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var current = state;
            var cancelled = false;
            Item item = null;
            System.Action run = null;
            run = () =>
            {
                current = action(current);
                if (!cancelled) item = Add(item.Due + Math.Max(period.TotalSeconds, 1e-6), run);
            };
            item = Add(Clock + period.TotalSeconds, run);
            return Disposable.Create(() =>
            {
                cancelled = true;
                item.Cancelled = true;
            });
        }

        internal void Tick()
        {
            var now = Clock + 1e-5;
            List<Item> ready;
            lock (items)
            {
                var limit = seq;
                ready = items.Where(i => i.Due <= now && i.Seq < limit).OrderBy(i => i.Due).ThenBy(i => i.Seq).ToList();
                foreach (var item in ready) items.Remove(item);
            }
            foreach (var item in ready)
            {
                if (!item.Cancelled) item.Run();
            }
        }
    }

    /// <summary>
    /// UniRx's ThreadPool scheduler: work due now runs on the thread pool; timed work (Timer, Interval)
    /// falls due by the engine's one clock (unscaled time, which is realtimeSinceStartup here) and runs
    /// on the frame loop, so tests step it with the frames.
    /// </summary>
    internal sealed class ThreadPoolOnEngineClock : IScheduler, RxIScheduler
    {
        readonly FrameScheduler clock;

        internal ThreadPoolOnEngineClock(FrameScheduler clock)
        {
            this.clock = clock;
        }

        public DateTimeOffset Now
        {
            get { return clock.Now; }
        }

        public IDisposable Schedule<TState>(TState state, Func<RxIScheduler, TState, IDisposable> action)
        {
            return System.Reactive.Concurrency.ThreadPoolScheduler.Instance.Schedule(state, (_, s) => action(this, s));
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<RxIScheduler, TState, IDisposable> action)
        {
            if (dueTime <= TimeSpan.Zero) return Schedule(state, action);
            return clock.Schedule(state, dueTime, (_, s) => action(this, s));
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<RxIScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }
    }

    public static partial class Scheduler
    {
        static readonly FrameScheduler mainThread = new FrameScheduler(false);
        static readonly FrameScheduler mainThreadIgnoreTimeScale = new FrameScheduler(true);
        static readonly IScheduler immediate = new RxSchedulerRef(ImmediateScheduler.Instance);
        static readonly IScheduler currentThread = new RxSchedulerRef(CurrentThreadScheduler.Instance);
        static readonly IScheduler threadPool = new ThreadPoolOnEngineClock(mainThreadIgnoreTimeScale);

        public static IScheduler MainThread
        {
            get { return mainThread; }
        }

        public static IScheduler MainThreadIgnoreTimeScale
        {
            get { return mainThreadIgnoreTimeScale; }
        }

        public static IScheduler Immediate
        {
            get { return immediate; }
        }

        public static IScheduler CurrentThread
        {
            get { return currentThread; }
        }

        public static IScheduler ThreadPool
        {
            get { return threadPool; }
        }

        /// <summary>The System.Reactive scheduler behind one of UniRx's.</summary>
        internal static RxIScheduler AsRx(this IScheduler scheduler)
        {
            var rx = scheduler as RxIScheduler;
            return rx ?? ((RxSchedulerRef)scheduler).Inner;
        }
    }
}
