/*
 * Loads the NewPay plugin. The constructor sets up the shared context, then registers the payment
 * processor, the screen-navigation handler and the workers, pushing each disposable onto a stack.
 * Dispose pops the stack, so they are released in reverse order of creation.
 */
using Plugin.App.Handlers.IikoNotifications;
using Plugin.App.Processors;
using Plugin.App.Workers;
using Resto.Front.Api;
using System;
using System.Collections.Generic;

namespace Plugin
{
    /// <summary>
    /// Плагин NewPay: iikoFront создаёт его при загрузке и освобождает при выгрузке
    /// </summary>
    public class NewPayPlugin : IFrontPlugin
    {
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public NewPayPlugin()
        {
            // Runs first, so the settings, client and queue exist before any registration.
            App.PluginContext.Initialize();
            _subscriptions.Push(NewPayPaymentProcessor.Register());
            _subscriptions.Push(new NavigatingScreenEventsHandler());
            Workers.Initialize(_subscriptions);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            while (_subscriptions.Count > 0)
                _subscriptions.Pop()?.Dispose();
        }
    }
}
