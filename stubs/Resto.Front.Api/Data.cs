// Stand-in for iiko's SDK Resto.Front.Api: data, exception and extension types, only what the plugin calls.
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api.Editors.Stubs
{
    public interface IOrderStub
    {
    }

    public interface IPaymentItemStub
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    /// <summary>
    /// Заказ
    /// </summary>
    public interface IOrder : Editors.Stubs.IOrderStub
    {
        Guid Id { get; }
        int Number { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        decimal ResultSum { get; }
        decimal ProcessedPaymentsSum { get; }
        IReadOnlyList<Payments.IPaymentItem> Payments { get; }
    }

    /// <summary>
    /// Заказ доставки
    /// </summary>
    public interface IDeliveryOrder : IOrder
    {
    }

    /// <summary>
    /// Позиция заказа
    /// </summary>
    public interface IOrderItem
    {
        string Name { get; }
        decimal Amount { get; }
        decimal Sum { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    /// <summary>
    /// Платёж заказа
    /// </summary>
    public interface IPaymentItem : Editors.Stubs.IPaymentItemStub
    {
        decimal Sum { get; }
    }

    /// <summary>
    /// Тип оплаты; у внешней платёжной системы задан её ключ
    /// </summary>
    public interface IPaymentType
    {
        string Name { get; }
        string PaymentSystemKey { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface IUser
    {
    }

    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen
    {
    }

    public interface IOrderPayScreen : IScreen
    {
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        void ChangeProgressBarMessage(string message);
    }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>
    /// Нет лицензии на действие
    /// </summary>
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Платёжное действие не удалось
    /// </summary>
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Платёжное действие отменено
    /// </summary>
    public class PaymentActionCancelledException : Exception
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class NotificationServiceExtensions
    {
        /// <summary>
        /// Подписка на переход к экрану оплаты; исключение обработчика доходит до iikoFront
        /// </summary>
        public static IDisposable SubscribeOnNavigatingToPaymentScreen(this INotificationService notifications, Action<IOrder, IPointOfSale, IOperationService, IViewManager> handler)
        {
            return notifications.NavigatingToPaymentScreen.Subscribe(e => handler(e.Order, e.PointOfSale, e.Operations, e.ViewManager));
        }
    }
}
