/*
 * Drives NewPayPaymentProcessor and NewPayRequestWorker against a NewPayServer on the configured
 * FpsConfig.Server address, creating and reading sales through PluginContext.PaymentRestClient.
 * Tests that start no server expect failures, since the client then gets no answer. Each test gets
 * a fresh Front from Host.Start, so the exact log asserts see only that test's lines.
 */
using FpsRestClients.Models;
using FpsServer;
using Plugin.App.Enums;
using Plugin.App.Models;
using Plugin.App.Processors;
using Plugin.App.Workers;
using Resto.Front.Api.Exceptions;
using System;
using Xunit;

namespace Plugin.App.Tests
{
    public class NewPayTests
    {
        /// <summary>
        /// Field initializers run before the constructor body, so each test's processor is built
        /// before Host.Start replaces the Front.
        /// </summary>
        private readonly NewPayPaymentProcessor _processor = new NewPayPaymentProcessor();

        public NewPayTests() => Host.Start();

        [Fact]
        public void ReturnPaymentReturnsPaidSaleAndLetsReturnedAndUnknownPass()
        {
            // Disposing the server closes its listener, so the next test can listen on the same
            // address.
            using (var server = new NewPayServer(PluginContext.FpsConfig.Server))
            {
                var saleToken = PluginContext.PaymentRestClient.Sale(100, 60).SaleToken;
                // Sale(100, 60) leaves a sale waiting for 60 seconds; Pay marks it paid, which the
                // server requires before it accepts a return.
                server.Pay(saleToken);

                // First return: the server moves the paid sale to Returned, which GetSale confirms
                // next.
                _processor.ReturnPayment(100, null, Guid.Empty, Guid.Empty, null, null, null, null, Host.PaymentData(true, saleToken));
                Assert.Equal(FpsSaleStatus.Returned, PluginContext.PaymentRestClient.GetSale(saleToken).Status);

                // Returning again hits a sale that is no longer paid, so the server answers
                // ForbiddenReturnSale; the unknown token on the next line finds no sale and gets
                // SaleNotFound.
                _processor.ReturnPayment(100, null, Guid.Empty, Guid.Empty, null, null, null, null, Host.PaymentData(true, saleToken));
                _processor.ReturnPayment(100, null, Guid.Empty, Guid.Empty, null, null, null, null, Host.PaymentData(true, "unknown"));
                // Neither call throws: each adds one warning, in call order, and the whole log
                // equals these two lines, so the successful return wrote nothing to it.
                Assert.Equal(new[] { "WARN Операция уже в статусе возврата.", "WARN Операция не найдена." }, Host.Front.Log.Lines);
            }
        }

        [Fact]
        public void ReturnPaymentFailsWhenServerIsUnreachableOrPaymentDataIsMissing()
        {
            // No server is started here, so the client's request fails and it returns null; the
            // processor reports that as PaymentActionFailedException, as it does for a context
            // without custom data.
            Assert.Throws<PaymentActionFailedException>(() => _processor.ReturnPayment(100, null, Guid.Empty, Guid.Empty, null, null, null, null, Host.PaymentData(true, "token")));
            Assert.Throws<PaymentActionFailedException>(() => _processor.ReturnPayment(100, null, Guid.Empty, Guid.Empty, null, null, null, null, new Resto.Front.Host.PaymentDataContext()));
        }

        [Fact]
        public void WorkerSendsQueuedCancel()
        {
            // With isRun false the timer's first due time is infinite, so the worker never runs by
            // itself; calling Elapsed directly makes the run synchronous and lets its exceptions
            // reach the test instead of the worker's catch-and-log.
            using (new NewPayServer(PluginContext.FpsConfig.Server))
            using (var worker = new NewPayRequestWorker(TimeSpan.FromHours(1), isRun: false))
            {
                var saleToken = PluginContext.PaymentRestClient.Sale(100, 60).SaleToken;
                // The sale is still waiting, which the server's cancel needs; the client's cancel
                // sends no token, and the server cancels the machine's first waiting sale.
                PluginContext.NewPayRequestCacheQueue.Enqueue(new NewPayRequest { SaleToken = saleToken, Type = NewPayRequestType.Cancel });

                worker.Elapsed();
                Assert.Equal(FpsSaleStatus.Cancelled, PluginContext.PaymentRestClient.GetSale(saleToken).Status);
                // A request that was sent leaves the queue empty.
                Assert.Null(PluginContext.NewPayRequestCacheQueue.Dequeue());
            }
        }

        [Fact]
        public void WorkerKeepsRequestQueuedWhenServerIsUnreachable()
        {
            var request = new NewPayRequest { SaleToken = "token", Type = NewPayRequestType.Return };
            PluginContext.NewPayRequestCacheQueue.Enqueue(request);

            // With no server the worker's request fails and Elapsed throws, whatever the exception
            // type.
            using (var worker = new NewPayRequestWorker(TimeSpan.FromHours(1), isRun: false))
                Assert.ThrowsAny<Exception>(() => worker.Elapsed());
            // The very same request instance is still at the head of the queue after the failure,
            // so a later run can try it again.
            Assert.Same(request, PluginContext.NewPayRequestCacheQueue.Dequeue());
        }

        [Fact]
        public void CanPaySilentlyAnswersFromIsPaid()
        {
            // No server runs here, so the answer comes only from IsPaid in the payment data.
            Assert.True(_processor.CanPaySilently(100, null, Guid.Empty, Host.PaymentData(true, "token")));
            Assert.False(_processor.CanPaySilently(100, null, Guid.Empty, Host.PaymentData(false, "token")));
        }
    }
}
