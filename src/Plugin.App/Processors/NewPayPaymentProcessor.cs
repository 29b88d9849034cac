/*
 * Implements the front-end external payment processor contract for one payment system. State
 * between calls lives in the payment's custom data as a JSON NewPayPaymentDataContext. CollectData
 * creates it when absent, and Pay shows the waiting popup and records whether the payment was
 * confirmed automatically or manually, along with its sale token. CanPaySilently reports the paid
 * flag, and ReturnPayment sends the stored sale token to the REST client's Return. Cancellation
 * and failure exceptions are rethrown as they are; other exceptions are logged and wrapped in
 * PaymentActionFailedException.
 */
using FpsRestClients.Models;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.App.Processors
{
    public sealed class NewPayPaymentProcessor : MarshalByRefObject, IExternalPaymentProcessor
    {
        public string PaymentSystemKey => "new_pay_key";

        public string PaymentSystemName => "NewPay";

        /// <summary>
        /// Returns the registration handle for later disposal, or null when registration threw (a
        /// license restriction or any other error), so callers must allow for null.
        /// </summary>
        public static IDisposable Register()
        {
            IDisposable processor = null;
            try
            {
                processor = PluginContext.Operations.RegisterPaymentSystem(new NewPayPaymentProcessor(), allowUsingBuiltInCashAcceptor: false);
                PluginContext.Logger.Information("{PaymentProcessorName} was registered.", nameof(NewPayPaymentProcessor));
            }
            catch (LicenseRestrictionException e)
            {
                PluginContext.Logger.Error(e, "{PaymentProcessorName} wasn't registered.", nameof(NewPayPaymentProcessor));
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
            }

            return processor;
        }

        /// <summary>
        /// Returning null gives this remoting object an unlimited lifetime, so its proxy does not
        /// expire while the front end holds it.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        public void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                // Показывает полноэкранный чёрный экран на втором мониторе - если он есть
                try
                {
                    // Looks for a non-primary screen. The black popup is shown from a separate
                    // started task that is not awaited, so CollectData goes on without waiting for
                    // it.
                    var secondScreen = Awesome.Iiko.ViewSession.Helpers.ScreenHelper.GetScreen(item => !item.Primary);
                    if (secondScreen != null)
                    {
                        var task = new Task(() =>
                        {
                            PluginContext.ViewControllerSecond.ShowView(() => BlackGuestPopupView.Generator());
                        });
                        task.Start();
                    }
                }
                catch (Exception exception)
                {
                    // Errors finding the screen or starting the task are only logged and do not
                    // stop data collection.
                    PluginContext.Logger.Error(exception, exception.Message);
                }

                // Получение заказа
                var order = PluginContext.Operations.GetOrderById(orderId);
                // A missing order counts as total 0 and paid 0, so it fails the check below just
                // like a fully paid order.
                var totalSum = order?.ResultSum ?? 0;
                var paymentSum = order?.ProcessedPaymentsSum ?? 0;

                // For example, a total of 1000 with 1000 already processed leaves 0, so this
                // payment is refused.
                if (totalSum - paymentSum <= 0)
                {
                    throw new PaymentActionFailedException("Заказ уже полностью покрыт платежами.");
                }

                // Получение данных оплаты
                var paymentData = context.GetCustomData()?.GetObjectFromJson<NewPayPaymentDataContext>();
                // Absent custom data is replaced with unpaid, non-offline defaults, which are
                // saved back to the context so later calls find an object to read.
                if (paymentData is null)
                {
                    paymentData = new NewPayPaymentDataContext
                    {
                        IsOffline = false, // ручная оплата
                        IsPaid = false, // оплачена ли операция
                        SaleToken = null, // токен операции
                    };

                    context.SetCustomData(paymentData.ToJson(Newtonsoft.Json.Formatting.Indented));
                }

                // Если оплата уже сделана из попапа оплаты при оформлении,
                // то нужно выйти из этого метода, так как далее вызовется метод Pay
                if (paymentData.IsOffline)
                {
                    return;
                }
                
                // Если оплата уже сделана из попапа оплаты при оформлении,
                // то нужно выйти из этого метода, так как далее вызовется метод Pay
                if (paymentData.IsPaid)
                {
                    return;
                }

                // Reached only when the data is neither offline nor paid.
                PluginContext.Logger.Warning("Оплата NewPay добавлена из редактора оплаты или предоплаты");
            }
            catch (PaymentActionCancelledException)
            {
                // Cancellation and failure exceptions pass through unchanged. Anything else is
                // logged and turned into a failure carrying its message.
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
                throw new PaymentActionFailedException(exception.Message);
            }
        }

        public void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            // Declared outside the try so the failure log below can include the reply. It is still
            // null if reading the data or the call itself failed.
            FpsReturnResponse response = null;
            try
            {
                // Получение данных оплаты
                var paymentData = Newtonsoft.Json.JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                // Only the sale token saved by Pay identifies the operation to return.
                response = PluginContext.PaymentRestClient.Return(paymentData.SaleToken);
                if (response is null) throw new PaymentActionFailedException("Нет доступа к NewPay. Возврат средств неудается выполнить.");

                // Of the non-Ok replies, an operation already being returned or not found counts
                // as done and is only logged. Any other error code fails the return.
                if (response.Code != FpsResponseCode.Ok)
                {
                    if (response.CodeError == FpsResponseCodeError.ForbiddenReturnSale)
                    {
                        PluginContext.Logger.Warning("Операция уже в статусе возврата.");
                        return;
                    }

                    if (response.CodeError == FpsResponseCodeError.SaleNotFound)
                    {
                        PluginContext.Logger.Warning("Операция не найдена.");
                        return;
                    }

                    throw new PaymentActionFailedException("Нет доступа к NewPay. Возврат средств неудается выполнить.");
                }
            }
            catch (PaymentActionFailedException exception)
            {
                // Logs the message with the reply destructured. The reply is null when the failure
                // came before the call or from a null reply.
                PluginContext.Logger.Error("Возврат средств неудается выполнить. {ErrorMessage}: {@FpsReturnResponse}", exception.Message, response);
                throw;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, "Не удалось корректно провести операцию возврата средств из-за ошибки: {ErrorMEssage}", exception.Message);
                throw new PaymentActionFailedException(exception.Message);
            }
        }

        public void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                var paymentData = context.GetCustomData()?.GetObjectFromJson<NewPayPaymentDataContext>();
                // Adjusts the sum only for unpaid data; once Pay has marked the data paid, the
                // item is left alone.
                if (paymentData is not null && !paymentData.IsPaid)
                {
                    // Sets the new item to the amount still owed after all payments. For example,
                    // ResultSum 1500 minus payments summing 500 gives 1000.
                    var sum = order.ResultSum - order.Payments.Sum(item => item.Sum);
                    var editSession = operationService.CreateEditSession();
                    // The change is applied through an edit session submitted with the plugin's
                    // credentials.
                    editSession.ChangePaymentItemSum(sum, 0, sum, paymentItem, order);
                    operationService.SubmitChanges(PluginContext.Credentials, editSession);
                }
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
                throw new PaymentActionFailedException(exception.Message);
            }
        }

        public void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context)
        {
            // A silent payment makes no external call. It only copies custom data to rollback
            // data, the same step Pay ends with.
            context.SetRollbackData(context.GetCustomData());
        }

        public void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context)
        {
            try
            {
                viewManager.ChangeProgressBarMessage("Пожалуйста, подождите");

                // Получение данных оплаты
                NewPayPaymentDataContext paymentData = Newtonsoft.Json.JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());

                // Set by the cancel callback or by any popup error, then checked after the popup
                // returns.
                bool cancel = false; // отменена ли операция оплаты

                // Выполняем попап оплаты
                try
                {
                    // Отображает попап оплаты у кассира на выбранном экране
                    PluginContext.ViewController.ShowView(() =>
                    {
                        // The callbacks are cancel, automatic confirmation and manual
                        // confirmation. Both confirmations mark the data paid and store the sale
                        // token; they differ only in IsOffline and the report text.
                        return WaitPaymentPopupView.Generator(order, sum, pointOfSale, operationService, viewManager, () =>
                        {
                            cancel = true; // отменена ли операция оплаты
                        }, (price, saleToken) =>
                        {
                            paymentData.IsPaid = true;
                            paymentData.IsOffline = false;
                            paymentData.SaleToken = saleToken;

                            context.SetInfoForReports("Подтверждена в автоматическом режиме", "Подтверждена в автоматическом режиме");
                        }, (price, saleToken) =>
                        {
                            paymentData.IsPaid = true;
                            paymentData.IsOffline = true;
                            paymentData.SaleToken = saleToken;

                            context.SetInfoForReports("Подтверждена в ручном режиме", "Подтверждена в ручном режиме");
                        });
                    });
                }
                catch (Exception exception)
                {
                    PluginContext.Logger.Error(exception, exception.Message);
                    // A popup error is treated as cancellation, not as failure.
                    cancel = true;
                }
                finally
                {
                    // Обновление данных оплаты
                    context.SetCustomData(Newtonsoft.Json.JsonConvert.SerializeObject(paymentData));
                }

                // Если операция оплаты была отменена
                if (cancel)
                {
                    throw new PaymentActionCancelledException();
                }

                // Если операция не была оплачена, то выкалываем ошибку
                if (!paymentData.IsPaid)
                {
                    // The popup returned without cancel or either confirmation, so this is
                    // reported as failure.
                    PluginContext.Logger.Warning("Был совершен не корректный выход из попапа оплаты NewPay");
                    throw new PaymentActionFailedException("Заказ не был оплачен.");
                }
            }
            catch (PaymentActionCancelledException)
            {
                throw;
            }
            catch (PaymentActionFailedException)
            {
                throw;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
                // Unexpected errors are shown with a fixed message instead of the raw exception
                // text.
                throw new PaymentActionFailedException("Не удалось провести оплату NewPay. Попробуйте повторно либо удалите тип оплаты из заказа.");
            }
            finally
            {
                // Runs on every exit, success or throw, so rollback data always equals the custom
                // data as it stands at the end.
                context.SetRollbackData(context.GetCustomData());
            }
        }
        /// <summary>
        /// Silent payment is allowed only once the stored data says paid. Errors reading or parsing
        /// the custom data are logged and rethrown.
        /// </summary>
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            try
            {
                // Получение данных оплаты
                var paymentData = Newtonsoft.Json.JsonConvert.DeserializeObject<NewPayPaymentDataContext>(context.GetCustomData());
                return paymentData.IsPaid;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
                throw;
            }
        }
        /// <summary>
        /// The emergency cancellations and the return without an order do nothing, and
        /// OnPreliminaryPaymentEditing always allows editing.
        /// </summary>
        public void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context) { }
        public void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager) { }
        public bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) => true;
        public void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context) { }
    }
}
