/*
 * Subscribes to every message type through IHandle<object> and queues each message, so a test can
 * count messages of one type while other threads keep publishing.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace MacDrive.Tests
{
    /// <summary>
    /// Records every message that the event aggregator publishes.
    /// </summary>
    class MessageRecorder : IHandle<object>
    {
        readonly ConcurrentQueue<object> _messages = new ConcurrentQueue<object>();

        public MessageRecorder(IEventAggregator eventAggregator)
        {
            // Handling on the publishing thread queues each message in the order it was published,
            // with no hop to a UI thread.
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        public T[] OfType<T>()
        {
            // The array is a snapshot, so later messages do not change a count already taken.
            return _messages.OfType<T>().ToArray();
        }

        public Task HandleAsync(object message, CancellationToken cancellationToken)
        {
            _messages.Enqueue(message);
            return Task.CompletedTask;
        }
    }
}
