/*
 * Adds an unprocessed external NewPay payment to an order for whatever is still unpaid. The
 * payment data is stored as compact JSON, and the change goes through an edit session submitted
 * with the plugin's credentials.
 */
using Newtonsoft.Json;
using Plugin.App.Models;
using Plugin.App.Processors;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System.Linq;

namespace Plugin.App.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Добавляет в заказ оплату NewPay на неоплаченный остаток
        /// </summary>
        public static void AddFpsPaymentType(this IOperationService operation, IOrder order, NewPayPaymentDataContext paymentData)
        {
            var paymentSystemKey = new NewPayPaymentProcessor().PaymentSystemKey;
            // First throws if no payment type carries the processor's key.
            var paymentType = operation.GetPaymentTypes().First(type => type.PaymentSystemKey == paymentSystemKey);
            var editSession = operation.CreateEditSession();
            // For example, ResultSum 510 with 200 already processed gives 310.
            editSession.AddExternalPaymentItem(order.ResultSum - order.ProcessedPaymentsSum, false, paymentData.ToJson(Formatting.None), paymentType, order);
            operation.SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
