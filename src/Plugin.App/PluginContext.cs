/*
 * Static access point shared by the plugin's code. Operations, Notifications, IikoLogger and
 * Credentials are forwarded to Resto.Front.Api.PluginContext on every read, so they reflect
 * whatever the host has set. The other properties stay null until Initialize assigns them once
 * from the loaded configuration. That means Initialize must run before anything uses the settings,
 * the logger, the REST client, the view controllers or the request queue.
 */
using Awesome.Iiko.ViewSession;
using FpsRestClients;
using Plugin.App.Helpers;
using Plugin.App.LogEventSinks;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using Serilog.Events;

namespace Plugin.App
{
    /// <summary>
    /// Общий контекст плагина: сервисы iikoFront, настройки, журнал, клиент NewPay и окна
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations => Resto.Front.Api.PluginContext.Operations;
        public static INotificationService Notifications => Resto.Front.Api.PluginContext.Notifications;
        public static ILog IikoLogger => Resto.Front.Api.PluginContext.Log;
        /// <summary>
        /// GetCredentials is called anew on each read, not cached.
        /// </summary>
        public static ICredentials Credentials => Operations.GetCredentials();
        public static IFpsConfig FpsConfig { get; private set; }
        public static ILogger Logger { get; private set; }
        public static FpsRestClient PaymentRestClient { get; private set; }
        public static ViewController ViewController { get; private set; }
        public static ViewController ViewControllerSecond { get; private set; }
        public static NewPayRequestCacheQueue NewPayRequestCacheQueue { get; private set; }

        /// <summary>
        /// Настраивает контекст по config.json
        /// </summary>
        public static void Initialize()
        {
            var pluginConfig = ConfigLoader.PluginConfigLoad();
            FpsConfig = ConfigLoader.FpsConfigLoad();
            // With extended logging off, only Warning and above reach the iiko sink.
            Logger = new LoggerConfiguration()
                .MinimumLevel.Is(pluginConfig.IsEnabledExtendedLogging ? LogEventLevel.Information : LogEventLevel.Warning)
                .WriteTo.Sink(new IikoSink(null))
                .CreateLogger();
            // Built from FpsConfig, so FpsConfig has to be loaded on the line before.
            PaymentRestClient = new FpsRestClient(FpsConfig.Server, FpsConfig.ApiKey, FpsConfig.UserToken, FpsConfig.MachineToken);
            ViewController = new ViewController();
            ViewControllerSecond = new ViewController();
            // The single queue that WaitPaymentPopupView fills with return and cancel requests.
            NewPayRequestCacheQueue = new NewPayRequestCacheQueue();
        }
    }
}
