namespace Plugin.App.Models
{
    /// <summary>
    /// Модель данных для фиксации прогресса оплаты заказа
    /// Используется как дополнительная модель данных оплаты, чтобы не перегружать основную модель фронта данными
    /// </summary>
    public class NewPayPaymentDataContext
    {
        /// <summary>
        /// Оплачено ли операция
        /// </summary>
        public bool IsPaid { get; set; }
        /// <summary>
        /// Операция была произведена как ручная или автомат?
        /// </summary>
        public bool IsOffline { get; set; }
        /// <summary>
        /// Токен операции
        /// </summary>
        public string SaleToken { get; set; }
    }
}
