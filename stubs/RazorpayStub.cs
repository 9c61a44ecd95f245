// Stand-in for Razorpay's Orders API (POST /v1/orders), for development and tests only. It accepts
// the key id and secret it was started with as Basic credentials and creates an order with a new
// id, echoing the amount, currency and receipt it was sent. It is a billing stand-in: the order
// stays unpaid, and nothing here ever takes or confirms a payment.
using System.Text;
using System.Text.Json;

public static class RazorpayStub
{
    public static void Map(WebApplication app, IConfiguration settings)
    {
        var credentials = "Basic " + Convert.ToBase64String(
            Encoding.UTF8.GetBytes($"{settings["KeyId"]}:{settings["KeySecret"]}"));

        app.MapPost("/v1/orders", (HttpRequest request, JsonElement order) =>
            request.Headers.Authorization != credentials
                ? Results.Json(new { error = new { code = "BAD_REQUEST_ERROR", description = "Authentication failed" } },
                    statusCode: StatusCodes.Status401Unauthorized)
                : Results.Json(new
                {
                    id = "order_" + Guid.NewGuid().ToString("N")[..14],
                    entity = "order",
                    amount = order.GetProperty("amount"),
                    amount_paid = 0,
                    amount_due = order.GetProperty("amount"),
                    currency = order.GetProperty("currency"),
                    receipt = order.GetProperty("receipt"),
                    status = "created",
                    created_at = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                }));
    }
}
