/*
 * Holds one customer identifier as a settable string, with no validation.
 */
namespace Messages.Entities
{
    public class Customer
    {
        public string CustomerId { get; set; }
    }
}
