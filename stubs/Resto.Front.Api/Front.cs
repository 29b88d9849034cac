// Stand-in for iikoFront itself: a small in-memory host that loads a plugin's services, holds orders and logs to the console.
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace Resto.Front.Host
{
    /// <summary>
    /// iikoFront в памяти: заказы, экраны, типы оплат и журнал
    /// </summary>
    public class Front : IOperationService, INotificationService, IViewManager, IPointOfSale, ICredentials
    {
        private readonly Subject<IScreen> _screenChanged = new Subject<IScreen>();
        private readonly Subject<(IOrder, IPointOfSale, IOperationService, IViewManager)> _navigatingToPaymentScreen = new Subject<(IOrder, IPointOfSale, IOperationService, IViewManager)>();

        public List<Order> Orders { get; } = new List<Order>();
        public List<IPaymentType> PaymentTypes { get; } = new List<IPaymentType> { new PaymentType("Наличные", null), new PaymentType("NewPay", "new_pay_key") };
        public ConsoleLog Log { get; } = new ConsoleLog();
        public IObservable<IScreen> ScreenChanged => _screenChanged;
        public IObservable<(IOrder Order, IPointOfSale PointOfSale, IOperationService Operations, IViewManager ViewManager)> NavigatingToPaymentScreen => _navigatingToPaymentScreen;

        /// <summary>
        /// Этот iikoFront не держит лицензии на плагин: регистрация всегда отклоняется
        /// </summary>
        public IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentProcessor, bool allowUsingBuiltInCashAcceptor)
        {
            throw new LicenseRestrictionException($"Нет лицензии на платёжную систему {paymentProcessor.PaymentSystemName}");
        }

        public IOrder GetOrderById(Guid orderId) => Orders.FirstOrDefault(order => order.Id == orderId);

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public ICredentials GetCredentials() => this;

        public IEditSession CreateEditSession() => new EditSession();

        /// <summary>
        /// Credentials are ignored here, unlike the real service, which checks them. The queued
        /// changes run in order, so added payments appear in Order.PaymentItems only now.
        /// </summary>
        public void SubmitChanges(ICredentials credentials, IEditSession editSession) => ((EditSession)editSession).Changes.ForEach(change => change());

        public void ChangeProgressBarMessage(string message) => Log.Info(message);

        /// <summary>
        /// Переход к экрану оплаты заказа; false, если обработчик отменил переход
        /// </summary>
        public bool OpenPaymentScreen(Order order)
        {
            try
            {
                _navigatingToPaymentScreen.OnNext((order, this, this, this));
            }
            catch (OperationCanceledException)
            {
                return false;
            }

            ChangeScreen(new OrderPayScreen());
            return true;
        }

        public void ChangeScreen(IScreen screen) => _screenChanged.OnNext(screen);
    }

    public class Screen : IScreen
    {
    }

    public class OrderPayScreen : IOrderPayScreen
    {
    }

    public class Order : IOrder
    {
        public Order(int number, params IOrderItem[] items)
        {
            Number = number;
            Items = items;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; }
        public IReadOnlyList<IOrderItem> Items { get; }
        public List<PaymentItem> PaymentItems { get; } = new List<PaymentItem>();
        public IReadOnlyList<IPaymentItem> Payments => PaymentItems;
        public decimal ResultSum => Items.Sum(item => item.Sum);
        public decimal ProcessedPaymentsSum => PaymentItems.Where(item => item.IsProcessed).Sum(item => item.Sum);
    }

    public class DeliveryOrder : Order, IDeliveryOrder
    {
        public DeliveryOrder(int number, params IOrderItem[] items) : base(number, items)
        {
        }
    }

    public class OrderItem : IOrderItem
    {
        public OrderItem(string name, decimal amount, decimal price)
        {
            Name = name;
            Amount = amount;
            Sum = amount * price;
        }

        public string Name { get; }
        public decimal Amount { get; }
        public decimal Sum { get; }
    }

    public class PaymentType : IPaymentType
    {
        public PaymentType(string name, string paymentSystemKey)
        {
            Name = name;
            PaymentSystemKey = paymentSystemKey;
        }

        public string Name { get; }
        public string PaymentSystemKey { get; }
    }

    public class PaymentItem : IPaymentItem
    {
        public decimal Sum { get; set; }
        public bool IsProcessed { get; set; }
        public IPaymentType PaymentType { get; set; }
        public PaymentDataContext Context { get; } = new PaymentDataContext();
    }

    /// <summary>
    /// Данные платежа внешней платёжной системы
    /// </summary>
    public class PaymentDataContext : IPaymentDataContext
    {
        public string CustomData { get; set; }
        public string RollbackData { get; private set; }
        public string InfoForReports { get; private set; }

        public string GetCustomData() => CustomData;
        public void SetCustomData(string data) => CustomData = data;
        public void SetRollbackData(string data) => RollbackData = data;
        public void SetInfoForReports(string receiptText, string reportText) => InfoForReports = reportText;
    }

    public class EditSession : IEditSession
    {
        public List<Action> Changes { get; } = new List<Action>();

        public void ChangePaymentItemSum(decimal sum, decimal tipsSum, decimal processedSum, IPaymentItemStub paymentItem, IOrderStub order)
        {
            // Only Sum is changed; tipsSum and processedSum are dropped, whereas the real editor
            // also applies them.
            Changes.Add(() => ((PaymentItem)paymentItem).Sum = sum);
        }

        public IPaymentItemStub AddExternalPaymentItem(decimal sum, bool isProcessed, string customData, IPaymentType paymentType, IOrderStub order)
        {
            var item = new PaymentItem { Sum = sum, IsProcessed = isProcessed, PaymentType = paymentType };
            item.Context.CustomData = customData;
            Changes.Add(() => ((Order)order).PaymentItems.Add(item));
            return item;
        }
    }

    /// <summary>
    /// Журнал iikoFront: пишет в консоль и хранит строки
    /// </summary>
    public class ConsoleLog : ILog
    {
        public List<string> Lines { get; } = new List<string>();

        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);
        public void Error(string message, Exception exception) => Write("ERROR", $"{message} {exception.GetType().Name}: {exception.Message}");

        private void Write(string level, string message)
        {
            lock (Lines)
            {
                Lines.Add($"{level} {message}");
                Console.WriteLine($"[iiko] {level} {message}");
            }
        }
    }
}
