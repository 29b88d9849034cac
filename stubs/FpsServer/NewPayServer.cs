// Stand-in for the NewPay acquiring server: keeps the sales of each payment machine in memory and answers over HTTP on loopback.
using FpsRestClients.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace FpsServer
{
    /// <summary>
    /// Сервер эквайринга NewPay на адресе fps_server
    /// </summary>
    public class NewPayServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Sale> _sales = new List<Sale>();

        public NewPayServer(string server)
        {
            _listener.Prefixes.Add(server.TrimEnd('/') + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Оплата покупателем продажи, которая ждёт оплаты
        /// </summary>
        public void Pay(string saleToken)
        {
            lock (_sales)
            {
                Expire();
                foreach (var sale in _sales.Where(item => item.Token == saleToken && item.Status == FpsSaleStatus.Waiting))
                    sale.Status = FpsSaleStatus.Paid;
            }
        }

        public void Dispose() => _listener.Close();

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                FpsResponse response;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    var request = JObject.Parse(reader.ReadToEnd());
                    lock (_sales)
                        response = Handle(context.Request.Url.AbsolutePath.Trim('/'), context.Request.Headers["X-Machine-Token"], request);
                }

                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(response));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private FpsResponse Handle(string method, string machineToken, JObject request)
        {
            Expire();
            var sales = _sales.Where(item => item.MachineToken == machineToken).ToList();
            var sale = sales.FirstOrDefault(item => item.Token == (string)request["sale_token"]);
            switch (method)
            {
                case "sale":
                    sale = new Sale { Token = Guid.NewGuid().ToString("N"), MachineToken = machineToken, ExpiresAt = DateTime.Now.AddSeconds((int)request["lifetime"]) };
                    _sales.Add(sale);
                    break;
                case "cancel":
                    sale = sales.FirstOrDefault(item => item.Status == FpsSaleStatus.Waiting);
                    if (sale != null)
                        sale.Status = FpsSaleStatus.Cancelled;
                    break;
                case "return" when sale?.Status == FpsSaleStatus.Paid:
                    sale.Status = FpsSaleStatus.Returned;
                    break;
                case "return" when sale != null:
                    return new FpsResponse { Code = FpsResponseCode.Error, CodeError = FpsResponseCodeError.ForbiddenReturnSale };
            }

            if (sale is null)
                return new FpsResponse { Code = FpsResponseCode.Error, CodeError = FpsResponseCodeError.SaleNotFound };
            return new FpsSaleResponse { SaleToken = sale.Token, Status = sale.Status };
        }

        private void Expire()
        {
            foreach (var sale in _sales.Where(item => item.Status == FpsSaleStatus.Waiting && item.ExpiresAt < DateTime.Now))
                sale.Status = FpsSaleStatus.Expired;
        }

        private class Sale
        {
            public string Token { get; set; }
            public string MachineToken { get; set; }
            public DateTime ExpiresAt { get; set; }
            public FpsSaleStatus Status { get; set; }
        }
    }
}
