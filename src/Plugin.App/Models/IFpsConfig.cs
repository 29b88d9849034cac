/*
 * Read-only NewPay settings: the server address and keys for the REST client, the manual-payment
 * switch, the logo flag and the sale lifetime.
 */
namespace Plugin.App.Models
{
    /// <summary>
    /// Настройки эквайринга NewPay
    /// </summary>
    public interface IFpsConfig
    {
        string Server { get; }
        string ApiKey { get; }
        string UserToken { get; }
        string MachineToken { get; }
        bool ManualPayment { get; }
        /// <summary>
        /// Null counts as off, because the logo is shown only on true.
        /// </summary>
        bool? EnabledLogo { get; }
        int PayLifetimeInSecond { get; }
    }
}
