using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Queued for NewPayRequestWorker. SaleToken is used only for Return requests.
    /// </summary>
    public class NewPayRequest
    {
        /// <summary>
        /// Токен операции
        /// </summary>
        public string SaleToken { get; set; }
        /// <summary>
        /// Тип запроса
        /// </summary>
        public NewPayRequestType Type { get; set; }
    }
}
