// Stand-in for the phone's UI thread: a single-threaded SynchronizationContext that the phone pumps.
// WebClient's completions are posted back to it, and its requests in flight are counted through
// OperationStarted and OperationCompleted.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows
{
    public class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int operations;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        // Runs what is queued until nothing is queued and no request is in flight. An exception that
        // the app leaves unhandled ends the app: it is thrown to the phone.
        public void RunUntilIdle()
        {
            while (true)
            {
                if (queue.TryTake(out Action action, Volatile.Read(ref operations) > 0 ? 50 : 0))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex) when (Application.Current != null && Application.Current.Handle(ex))
                    {
                    }
                }
                else if (Volatile.Read(ref operations) == 0 && queue.Count == 0)
                {
                    return;
                }
            }
        }
    }
}
