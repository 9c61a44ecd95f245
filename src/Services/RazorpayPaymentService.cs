using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Razorpay's Orders API, with the "Razorpay:KeyId" and "Razorpay:KeySecret" settings. The
/// HttpClient's base address is the "Razorpay:BaseUrl" setting.
/// </summary>
public sealed class RazorpayPaymentService(HttpClient http, IConfiguration configuration) : IPaymentService
{
    private string KeySecret => configuration["Razorpay:KeySecret"] ?? string.Empty;

    public async Task<string> CreateOrderAsync(decimal amountInRupees, string receiptId)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, "v1/orders")
        {
            // Razorpay takes the amount in paise.
            Content = JsonContent.Create(new
            {
                amount = (long)decimal.Round(amountInRupees * 100),
                currency = "INR",
                receipt = receiptId
            })
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes($"{configuration["Razorpay:KeyId"]}:{KeySecret}")));
        using var response = await http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        var order = await response.Content.ReadFromJsonAsync<JsonElement>();
        return order.GetProperty("id").GetString()!;
    }

    /// <summary>
    /// A payment is genuine when its signature is the hex HMAC-SHA256 of "orderId|paymentId" keyed
    /// with the key secret.
    /// </summary>
    public bool VerifySignature(string orderId, string paymentId, string signature)
    {
        var hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(KeySecret),
            Encoding.UTF8.GetBytes(orderId + "|" + paymentId));
        return Convert.ToHexStringLower(hash) == signature;
    }
}
