/*
 * Checks the plugin's life cycle against the Front host. Constructing NewPayPlugin logs that the
 * payment system wasn't registered. Opening a payment screen afterwards still reaches the plugin's
 * handler, and Dispose stops that handler. xUnit creates a new class instance for each test, so
 * the constructor gives each test its own Front and log.
 */
using Resto.Front.Host;
using Xunit;

namespace Plugin.App.Tests
{
    public class NewPayPluginTests
    {
        public NewPayPluginTests() => Host.Start();

        [Fact]
        public void PluginIsRefusedByLicenceAndFollowsPaymentScreenUntilDisposed()
        {
            var plugin = new NewPayPlugin();
            Assert.Contains(Host.Front.Log.Lines, line => line.Contains("wasn't registered"));

            Host.Front.OpenPaymentScreen(new Order(7, new OrderItem("Чай", 2, 50)));
            Assert.Contains("INFO Order №7 navigating to payment screen", Host.Front.Log.Lines);
            Assert.Contains(Host.Front.Log.Lines, line => line.Contains("Чай"));

            plugin.Dispose();
            // The count is taken after Dispose, so lines written by Dispose itself don't matter;
            // an unchanged count means order 8 reached no handler.
            var count = Host.Front.Log.Lines.Count;
            Host.Front.OpenPaymentScreen(new Order(8, new OrderItem("Чай", 1, 50)));
            Assert.Equal(count, Host.Front.Log.Lines.Count);
        }
    }
}
