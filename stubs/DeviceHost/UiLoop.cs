// Stands in for Android's main looper and MAUI's Android dispatcher: one UI thread that runs all posted
// work in order (SynchronizationContext, IDispatcher, IDispatcherProvider, dispatcher timers).
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace DeviceHost;

public sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new();
    readonly Thread thread;
    long lastWork = Environment.TickCount64;
    int running, httpInFlight;

    public UiLoop()
    {
        DiagnosticListener.AllListeners.Subscribe(this); // counts the app's HTTP calls, so Settle waits for their answers
        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        thread.Start();
    }

    public bool IsUiThread => Thread.CurrentThread == thread;

    /// <summary>Unhandled exceptions on the UI thread: Android would close the app; the host prints them.</summary>
    public Action<Exception> Crashed = e => Console.WriteLine($"[device] unhandled exception on the UI thread: {e}");

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var (work, state) in queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref running);
            try { work(state); }
            catch (Exception e) { Crashed(e); }
            finally { lastWork = Environment.TickCount64; Interlocked.Decrement(ref running); }
        }
    }

    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsUiThread) d(state);
        else Run(() => d(state)).GetAwaiter().GetResult();
    }

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs work on the UI thread and completes when it (and the task it returns) has.</summary>
    public Task<T> Run<T>(Func<Task<T>> work)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(async _ =>
        {
            try { done.SetResult(await work()); }
            catch (Exception e) { done.SetException(e); }
        }, null);
        return done.Task;
    }

    public Task Run(Func<Task> work) => Run(async () => { await work(); return true; });
    public Task<T> Run<T>(Func<T> work) => Run(() => Task.FromResult(work()));
    public Task Run(Action work) => Run(() => { work(); return true; });

    /// <summary>Waits until the UI thread is idle with no HTTP call open, and has been for quietMs or stop() holds
    /// (stop is read off the UI thread); at most timeoutMs.</summary>
    public async Task Settle(Func<bool> stop, int quietMs = 200, int timeoutMs = 30000)
    {
        var start = Environment.TickCount64;
        while (Environment.TickCount64 - start < timeoutMs)
        {
            await Task.Delay(20);
            bool idle = queue.Count == 0 && running == 0 && httpInFlight == 0;
            if (idle && (stop() || Environment.TickCount64 - lastWork >= quietMs)) return;
        }
    }

    #region IDispatcher, IDispatcherProvider

    public bool IsDispatchRequired => !IsUiThread;
    public bool Dispatch(Action action) { Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action) { Task.Delay(delay).ContinueWith(_ => Dispatch(action)); return true; }
    public IDispatcherTimer CreateTimer() => new Timer(this);
    public IDispatcher GetForCurrentThread() => this;

    sealed class Timer(UiLoop loop) : IDispatcherTimer
    {
        System.Threading.Timer timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;
        public void Start() { Stop(); timer = new System.Threading.Timer(_ => loop.Dispatch(OnTick), null, Interval, Interval); }
        public void Stop() { timer?.Dispose(); timer = null; }
        void OnTick() { if (!IsRunning) return; if (!IsRepeating) Stop(); Tick?.Invoke(this, EventArgs.Empty); }
    }

    #endregion

    #region HTTP calls in flight (System.Net.Http diagnostics)

    void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (_, _, _) => true);
    }

    void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
    {
        if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
        else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref httpInFlight);
    }

    void IObserver<DiagnosticListener>.OnCompleted() { }
    void IObserver<DiagnosticListener>.OnError(Exception error) { }
    void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
    void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

    #endregion
}
