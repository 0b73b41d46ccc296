/*
 * Reference-type message with three settable strings, including a second ElasticSearchTimeStamp
 * value.
 */
namespace Messages.Entities
{
    public class Response
    {
        public string RequestTimeStamp { get; set; }
        public string ElasticSearchTimeStamp { get; set; }
        public string CustomerId { get; set; }
    }
}
