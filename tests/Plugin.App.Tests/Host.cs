/*
 * Gives every test a new Front host. Start points the SDK's static PluginContext operations,
 * notifications and log at a fresh Front, and only after those three are in place does it
 * initialize the plugin's own PluginContext. PaymentData builds the payment context that the
 * processor reads: a NewPayPaymentDataContext serialized to one-line JSON and stored as its custom
 * data.
 */
using Newtonsoft.Json;
using Plugin.App;
using Plugin.App.Extensions;
using Plugin.App.Models;
using Resto.Front.Host;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Новый iikoFront в памяти и контекст плагина для каждого теста
    /// </summary>
    public static class Host
    {
        public static Front Front { get; private set; }

        public static void Start()
        {
            Front = new Front();
            Resto.Front.Api.PluginContext.Operations = Front;
            Resto.Front.Api.PluginContext.Notifications = Front;
            Resto.Front.Api.PluginContext.Log = Front.Log;
            PluginContext.Initialize();
        }

        /// <summary>
        /// Example: PaymentData(true, "token") gives a context whose CustomData is the unindented
        /// JSON of IsPaid true and SaleToken "token".
        /// </summary>
        public static PaymentDataContext PaymentData(bool isPaid, string saleToken)
        {
            var paymentData = new NewPayPaymentDataContext { IsPaid = isPaid, SaleToken = saleToken };
            return new PaymentDataContext { CustomData = paymentData.ToJson(Formatting.None) };
        }
    }
}
