/*
 * Watches front-end screen navigation. Before an order reaches the payment screen, it offers the
 * cashier a chooser to add the external payment type. Whenever any screen other than the order
 * payment screen is shown, it closes the view on the second view controller. The constructor
 * subscribes at once and keeps both subscriptions in one CompositeDisposable, which Dispose
 * releases. On the way to payment, delivery orders are skipped and the order and its items are
 * logged. SetFpsPaymentType then shows the chooser, and choosing cancel throws
 * OperationCanceledException; NavigatingToPaymentScreen logs and rethrows it, while any other
 * exception is only logged.
 */
using Plugin.App.Extensions;
using Plugin.App.Models;
using Plugin.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Plugin.App.Handlers.IikoNotifications
{
    /// <summary>
    /// Обработчик переходов между экранами
    /// </summary>
    public class NavigatingScreenEventsHandler : IDisposable
    {
        /// <summary>
        /// Holds both subscriptions made in SetUp. It is null only if SetUp threw, which
        /// Dispose(bool) checks for.
        /// </summary>
        CompositeDisposable _subscriptions;

        public NavigatingScreenEventsHandler() => SetUp();

        /// <summary>
        /// Подписка на все события
        /// </summary>
        private void SetUp()
        {
            _subscriptions = new CompositeDisposable
            {
                PluginContext.Notifications.SubscribeOnNavigatingToPaymentScreen((order, pointOfSale, os, vm) =>
                {
                    // Only the order and the operation service are passed on from the notification
                    // arguments.
                    NavigatingToPaymentScreen(order, os);
                }),
                PluginContext.Notifications.ScreenChanged
                    .Where(screen => screen is not IOrderPayScreen)
                    .Subscribe(screen =>
                    {
                        // Runs on every change to a non-payment screen, even when nothing is open
                        // on the second controller. Errors are caught here so they do not escape
                        // the Subscribe callback.
                        try
                        {
                            PluginContext.ViewControllerSecond.Close();
                        }
                        catch (Exception exception)
                        {
                            PluginContext.Logger.Error(exception, exception.Message);
                        }
                    }),
            };
        }

        /// <summary>
        /// Переход на экран оплаты
        /// </summary>
        public void NavigatingToPaymentScreen(IOrder order, IOperationService operation)
        {
            try
            {
                // Delivery orders get neither the payment suggestion nor any logging.
                if (order is IDeliveryOrder)
                {
                    return;
                }

                PluginContext.Logger.Information("Order №{OrderNumber} navigating to payment screen", order.Number);
                // Item logging has its own try, so a failure while destructuring the items with
                // {@...} does not stop the payment suggestion.
                try
                {
                    PluginContext.Logger.Information("Состав заказа: {@OrderItems}", order.Items);
                }
                catch (Exception exception)
                {
                    PluginContext.Logger.Error(exception, exception.Message);
                }

                // Runs last. Its OperationCanceledException is the only exception type that leaves
                // this method.
                SetFpsPaymentType(order, operation);
            }
            catch (OperationCanceledException)
            {
                PluginContext.Logger.Warning("The transition to the payment screen was canceled for order №{OrderNumber}", order.Number);
                // Rethrown after logging, unlike every other exception type, which the next catch
                // swallows.
                throw;
            }
            catch (Exception exception)
            {
                PluginContext.Logger.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Предлагает пользователю добавить оплату NewPay
        /// </summary>
        private void SetFpsPaymentType(IOrder order, IOperationService operation)
        {
            // Skips the popup when nothing is left to pay. For example, ResultSum 500 with 500
            // already processed gives 0.
            if (order.ResultSum - order.ProcessedPaymentsSum <= 0) return;

            // Set inside the cancel callback and read after ShowView returns. The check below sees
            // it only if the callback ran before ShowView returned.
            bool cancel = false;

            PluginContext.ViewController.ShowView(() =>
            {
                return ChooserPopupView.Generator(() =>
                {
                    // First callback: the cashier cancelled the suggestion.
                    cancel = true;
                },
                () =>
                {
                    PluginContext.Logger.Warning("Оплата NewPay добавлена через рекомендацию");
                    // Second callback: adds the payment type with unpaid, non-offline data and no
                    // sale token. Pay in NewPayPaymentProcessor later fills these fields in.
                    var paymentData = new NewPayPaymentDataContext
                    {
                        IsPaid = false, // оплачена ли операция
                        IsOffline = false, // ручная оплата
                        SaleToken = null, // токен операции
                    };
                    operation.AddFpsPaymentType(order, paymentData);
               },
               () =>
               {
                   // Third callback: closes the popup without adding a payment and without
                   // throwing.
                   PluginContext.Logger.Warning("Оплата NewPay не была добавлена добавлена через рекомендацию");
                    // Просто закрыть окно, ничего не делать
                });
            });

            if (cancel)
            {
                // Caught, logged and rethrown by NavigatingToPaymentScreen.
                throw new OperationCanceledException();
            }
        }

        #region Dispose

        /// <inheritdoc/>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Очищает неуправляемые и управляемые ресурсы
        /// </summary>
        /// <param name="disposing">Очистить управляемые ресурсы?</param>
        protected virtual void Dispose(bool disposing)
        {
            // Subscriptions are managed objects, so they are released only by an explicit Dispose.
            // The finalizer passes false and skips them.
            if (disposing)
            {
                if (_subscriptions != null)
                    _subscriptions.Dispose();
            }
        }

        ~NavigatingScreenEventsHandler()
        {
            Dispose(false);
        }

        #endregion
    }
}
