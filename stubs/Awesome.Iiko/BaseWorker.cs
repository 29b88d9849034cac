// Stand-in for the maker's Awesome.Iiko.Worker: a named job that runs on a timer thread.
using Serilog;
using System;
using System.Threading;

namespace Awesome.Iiko.Worker
{
    /// <summary>
    /// Фоновая задача: вызывает Elapsed с заданным интервалом
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly ILogger _logger;
        private readonly Timer _timer;

        protected BaseWorker(string name, TimeSpan interval, bool isRun, ILogger logger)
        {
            _name = name;
            _logger = logger;
            _timer = new Timer(_ => Run(), null, isRun ? interval : Timeout.InfiniteTimeSpan, interval);
        }

        public abstract void Elapsed();

        private void Run()
        {
            try
            {
                Elapsed();
            }
            catch (Exception exception)
            {
                _logger?.Error(exception, "{WorkerName}: {ErrorMessage}", _name, exception.Message);
            }
        }

        public void Dispose() => _timer.Dispose();
    }
}
