/*
 * Copies a RollCallTransaction into plain properties in its constructor. It has no method that
 * builds a transaction back and no parameterless constructor, so every instance starts from a
 * transaction.
 */
using System;

namespace Provider
{
    public class RollCallDTO
    {
        /// <summary>
        /// Copies each of the thirteen properties one to one. The transaction must not be null,
        /// since its members are read without a check.
        /// </summary>
        public RollCallDTO(RollCallTransaction rollCall)
        {
            SiteId = rollCall.SiteId;
            AttendanceId = rollCall.AttendanceId;
            ActionId = rollCall.ActionId;
            HappenedOn = rollCall.HappenedOn;
            KeyedOn = rollCall.KeyedOn;
            KeyedBy = rollCall.KeyedBy;
            SignedBy = rollCall.SignedBy;
            SignatureImage = rollCall.SignatureImage;
            ContactId = rollCall.ContactId;
            ContactName = rollCall.ContactName;
            AbsentReason = rollCall.AbsentReason;

            SignInTemperature = rollCall.SignInTemperature;

            Note = rollCall.Note;
        }

        public int SiteId { get; set; }
        public int AttendanceId { get; set; }
        public int ActionId { get; set; }
        public DateTime HappenedOn { get; set; }
        public DateTime KeyedOn { get; set; }
        public string KeyedBy { get; set; }
        public string SignedBy { get; set; }
        public string SignatureImage { get; set; }
        /// <summary>
        /// Nullable, so a roll call with no contact keeps ContactId null.
        /// </summary>
        public int? ContactId { get; set; }
        public string ContactName { get; set; }
        public string AbsentReason { get; set; }
        public string Note { get; set; }


        public decimal? SignInTemperature { get; set; }
    }
}
