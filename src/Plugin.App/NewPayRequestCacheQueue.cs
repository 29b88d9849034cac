using Plugin.App.Models;
using System.Collections.Concurrent;

namespace Plugin.App
{
    /// <summary>
    /// Очередь отложенных запросов к NewPay; общая для воркера и окон
    /// </summary>
    public class NewPayRequestCacheQueue
    {
        private readonly ConcurrentQueue<NewPayRequest> _requests = new ConcurrentQueue<NewPayRequest>();

        public void Enqueue(NewPayRequest request) => _requests.Enqueue(request);

        /// <summary>
        /// Следующий запрос или null, если очередь пуста
        /// </summary>
        public NewPayRequest Dequeue() => _requests.TryDequeue(out var request) ? request : null;
    }
}
