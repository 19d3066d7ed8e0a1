// Stands in for the Tcp4Free library: PaymentData names the namespace and uses none of its members.
namespace Tcp4Free
{
}
