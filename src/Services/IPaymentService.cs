/*
 * Declares order creation from a rupee amount and receipt id, and payment signature checking.
 */
using System.Threading.Tasks;

namespace DRAROLIO.ORG.Api.Services;

public interface IPaymentService
{
    Task<string> CreateOrderAsync(decimal amountInRupees, string receiptId);
    bool VerifySignature(string orderId, string paymentId, string signature);
}
