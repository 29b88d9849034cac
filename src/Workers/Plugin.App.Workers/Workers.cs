/*
 * Creates the single request worker with a 10-second interval, started immediately. It is wrapped
 * in a CompositeDisposable and pushed onto the caller's stack, so disposing that entry disposes
 * the worker.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

namespace Plugin.App.Workers
{
    /// <summary>
    /// Рабочий планировщик
    /// </summary>
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            var compositeDisposable = new CompositeDisposable();

            compositeDisposable.Add(new NewPayRequestWorker(TimeSpan.FromSeconds(10), isRun: true));

            subscriptions.Push(compositeDisposable);
        }
    }
}
