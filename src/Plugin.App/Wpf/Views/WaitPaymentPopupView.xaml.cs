/*
 * Takes one order amount through NewPay. When the window loads it creates a sale for the sum with
 * the configured lifetime. It then polls the sale once a second on the UI dispatcher until the
 * sale is paid or expires, or the cashier acts. A paid sale calls onAutoPaid and the manual button
 * calls onManualPaid, both with the sum and the sale token. Cancelling or expiry queues a return
 * or cancel request, then calls onCancel. Every exit goes through Finish.
 */
using FpsRestClients.Models;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.UI;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Ожидание оплаты заказа через NewPay
    /// </summary>
    public partial class WaitPaymentPopupView : Window
    {
        private const string NoAccessText = "Нет доступа к NewPay";

        private readonly decimal _sum;
        private readonly Action _onCancel;
        private readonly Action<decimal, string> _onAutoPaid;
        private readonly Action<decimal, string> _onManualPaid;
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so OnTick can update the text directly.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Set only after a successful Sale, and the timer starts only then, so OnTick never
        /// compares against the default value.
        /// </summary>
        private DateTime _expiresAt;
        private string _saleToken;

        private WaitPaymentPopupView(IOrder order, decimal sum, Action onCancel, Action<decimal, string> onAutoPaid, Action<decimal, string> onManualPaid)
        {
            InitializeComponent();
            _sum = sum;
            _onCancel = onCancel;
            _onAutoPaid = onAutoPaid;
            _onManualPaid = onManualPaid;
            OrderText.Text = $"Заказ №{order.Number}";
            SumText.Text = $"К оплате: {sum:0.00}";
            // The manual-confirm button exists only when ManualPayment is on.
            PaidButton.Visibility = PluginContext.FpsConfig.ManualPayment ? Visibility.Visible : Visibility.Collapsed;
            _timer.Tick += OnTick;
        }

        public static Window Generator(IOrder order, decimal sum, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, Action onCancel, Action<decimal, string> onAutoPaid, Action<decimal, string> onManualPaid)
        {
            var window = new WaitPaymentPopupView(order, sum, onCancel, onAutoPaid, onManualPaid);
            WindowHelper.CenterWindow(window);
            return window;
        }

        /// <summary>
        /// Выставляет продажу на платёжный аппарат
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var response = PluginContext.PaymentRestClient.Sale(_sum, PluginContext.FpsConfig.PayLifetimeInSecond);
            // A null response and any non-Ok code are handled alike: the status text changes, the
            // timer never starts, and only the buttons remain to close the window.
            if (response?.Code != FpsResponseCode.Ok)
            {
                StatusText.Text = NoAccessText;
                return;
            }

            _saleToken = response.SaleToken;
            // The deadline is counted from when the response arrives; for example, a lifetime of
            // 120 expires 120 seconds after this line.
            _expiresAt = DateTime.Now.AddSeconds(PluginContext.FpsConfig.PayLifetimeInSecond);
            _timer.Start();
        }

        /// <summary>
        /// Раз в секунду проверяет, оплачена ли продажа
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            // Expiry is checked before polling, so an expired sale goes straight to Cancel, which
            // asks for the status itself.
            if (DateTime.Now >= _expiresAt)
            {
                Cancel();
                return;
            }

            var response = PluginContext.PaymentRestClient.GetSale(_saleToken);
            // A failed poll only shows the message; the timer keeps running and the next tick
            // retries. Statuses other than Paid leave the window waiting.
            if (response is null)
                StatusText.Text = NoAccessText;
            else if (response.Status == FpsSaleStatus.Paid)
                Finish(() => _onAutoPaid(_sum, _saleToken));
        }

        private void OnPaidClick(object sender, RoutedEventArgs e) => Finish(() => _onManualPaid(_sum, _saleToken));

        private void OnCancelClick(object sender, RoutedEventArgs e) => Cancel();

        /// <summary>
        /// Оплаченную продажу ставит в очередь на возврат, иначе на отмену
        /// </summary>
        private void Cancel()
        {
            // The status is asked again because the sale may have been paid since the last tick.
            // That gives Return for a paid sale, and Cancel for any other status or a null
            // response.
            var paid = PluginContext.PaymentRestClient.GetSale(_saleToken)?.Status == FpsSaleStatus.Paid;
            PluginContext.NewPayRequestCacheQueue.Enqueue(new NewPayRequest
            {
                SaleToken = _saleToken,
                Type = paid ? NewPayRequestType.Return : NewPayRequestType.Cancel,
            });
            // The request is queued before the caller's onCancel runs.
            Finish(_onCancel);
        }

        private void Finish(Action action)
        {
            // The timer stops first, so no further tick can poll or finish again while the
            // callback runs or after the window closes.
            _timer.Stop();
            action();
            Close();
        }
    }
}
