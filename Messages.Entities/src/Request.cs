/*
 * Value-type message with timestamp and customer id strings, copied on assignment.
 */
namespace Messages.Entities
{
    public struct Request
    {

        public string RequestTimeStamp { get; set; }
        public string CustomerId { get; set; }

    }
}
