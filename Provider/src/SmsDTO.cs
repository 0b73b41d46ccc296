/*
 * Holds one text message: recipient name and mobile, body and a message type string.
 */
namespace Provider
{
    public class SmsDTO
    {
        public string RecipientName { get; set; }
        public string RecipientMobile { get; set; }
        public string MessageBody { get; set; }
        public string MessageType { get; set; }
    }
}
