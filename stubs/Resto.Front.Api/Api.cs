// Stand-in for iiko's SDK Resto.Front.Api: the services iikoFront hands to a plugin, only what the plugin calls.
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;

namespace Resto.Front.Api
{
    /// <summary>
    /// Плагин iikoFront: создаётся при загрузке, освобождается при выгрузке
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>
    /// Сервисы iikoFront, которые хост выдаёт плагину
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
    }

    /// <summary>
    /// Операции над данными iikoFront
    /// </summary>
    public interface IOperationService
    {
        IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentProcessor, bool allowUsingBuiltInCashAcceptor);
        IOrder GetOrderById(Guid orderId);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        ICredentials GetCredentials();
        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
    }

    /// <summary>
    /// События iikoFront
    /// </summary>
    public interface INotificationService
    {
        IObservable<IScreen> ScreenChanged { get; }
        IObservable<(IOrder Order, IPointOfSale PointOfSale, IOperationService Operations, IViewManager ViewManager)> NavigatingToPaymentScreen { get; }
    }

    /// <summary>
    /// Внешняя платёжная система
    /// </summary>
    public interface IExternalPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
    }

    /// <summary>
    /// Данные платежа, которые iikoFront хранит за платёжную систему
    /// </summary>
    public interface IPaymentDataContext
    {
        string GetCustomData();
        void SetCustomData(string data);
        void SetRollbackData(string data);
        void SetInfoForReports(string receiptText, string reportText);
    }

    /// <summary>
    /// Принтер чеков
    /// </summary>
    public interface IReceiptPrinter
    {
    }

    /// <summary>
    /// Журнал iikoFront
    /// </summary>
    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>
    /// Набор изменений, применяемый через SubmitChanges
    /// </summary>
    public interface IEditSession
    {
        void ChangePaymentItemSum(decimal sum, decimal tipsSum, decimal processedSum, Stubs.IPaymentItemStub paymentItem, Stubs.IOrderStub order);
        Stubs.IPaymentItemStub AddExternalPaymentItem(decimal sum, bool isProcessed, string customData, IPaymentType paymentType, Stubs.IOrderStub order);
    }
}
