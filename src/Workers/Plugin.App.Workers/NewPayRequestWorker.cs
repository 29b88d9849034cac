/*
 * Background worker that takes one queued return or cancel request from
 * PluginContext.NewPayRequestCacheQueue on each tick of its base interval and sends it through the
 * payment REST client. A return sends the request's sale token; a cancel sends no arguments. When
 * the call throws, the request is enqueued again and the exception rethrown, so it is retried on a
 * later tick. An error reply that does not throw is not requeued.
 */
using Awesome.Iiko.Worker;
using Plugin.App.Enums;
using Serilog;
using System;

namespace Plugin.App.Workers
{
    public class NewPayRequestWorker : BaseWorker
    {
        public NewPayRequestWorker(TimeSpan interval, bool isRun = true)
            : base("NewPayRequestWorker", interval, isRun: isRun, logger: null)
        {

        }

        public override void Elapsed()
        {
            var model = PluginContext.NewPayRequestCacheQueue.Dequeue();
            // A null from Dequeue ends the tick, and only one request is handled per tick.
            if (model is null) return;

            try
            {
                if (model.Type == NewPayRequestType.Return)
                {
                    var response = PluginContext.PaymentRestClient.Return(model.SaleToken);
                    if (response.CodeError != FpsRestClients.Models.FpsResponseCodeError.Ok) return;
                }
                else if (model.Type == NewPayRequestType.Cancel)
                {
                    var response = PluginContext.PaymentRestClient.Cancel();
                    if (response.CodeError != FpsRestClients.Models.FpsResponseCodeError.Ok) return;
                }
            }
            catch (Exception)
            {
                PluginContext.NewPayRequestCacheQueue.Enqueue(model);
                throw;
            }
        }
    }
}
