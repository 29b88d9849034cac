/*
 * Runs a demo cash desk around the plugin. It reads config.json from the executable's folder,
 * starts a NewPayServer with its Server setting, and puts the in-memory Front into
 * Resto.Front.Api.PluginContext. It then loads NewPayPlugin, takes a hall order and a delivery
 * order to the payment screen, and switches to a plain screen. Leaving the using blocks disposes
 * the plugin first and the server last.
 */
using FpsServer;
using Newtonsoft.Json;
using Plugin;
using Plugin.App.Models;
using Resto.Front.Host;
using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// Делает работу iikoFront: загружает плагин и проводит заказ кассира
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var config = JsonConvert.DeserializeObject<FpsConfig>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.json")));
            using (new NewPayServer(config.Server))
            {
                var front = new Front();
                // These three must be set before NewPayPlugin is constructed, because
                // App.PluginContext reads its services from them on every access.
                Resto.Front.Api.PluginContext.Operations = front;
                Resto.Front.Api.PluginContext.Notifications = front;
                Resto.Front.Api.PluginContext.Log = front.Log;

                using (new NewPayPlugin())
                {
                    // ResultSum is 2×180 + 1×150 = 510.
                    var order = new Order(1, new OrderItem("Капучино", 2, 180), new OrderItem("Круассан", 1, 150));
                    front.Orders.Add(order);
                    Console.WriteLine($"Касса: заказ №{order.Number} на {order.ResultSum}, переход к оплате");
                    // Subscribers of NavigatingToPaymentScreen run inside this call; the bool it
                    // returns is not used here.
                    front.OpenPaymentScreen(order);

                    var deliveryOrder = new DeliveryOrder(2, new OrderItem("Пицца", 1, 650));
                    front.Orders.Add(deliveryOrder);
                    Console.WriteLine($"Касса: доставка №{deliveryOrder.Number} на {deliveryOrder.ResultSum}, переход к оплате");
                    front.OpenPaymentScreen(deliveryOrder);

                    Console.WriteLine("Касса: переход на другой экран");
                    front.ChangeScreen(new Screen());
                }
            }
        }
    }
}
