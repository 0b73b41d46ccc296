/*
 * Mirrors a staff clock-in or clock-out record. The constructor copies a ClockInOutTransaction
 * into plain properties, and GetDB builds a fresh ClockInOutTransaction from them, so the two
 * directions round-trip the same ten values.
 */
using System;

namespace Provider
{
    public class ClockInOutTransactionDTO
    {
        /// <summary>
        /// The transaction must already have an Id: reading Id.Value throws
        /// InvalidOperationException when it is null, before any other property is copied.
        /// </summary>
        public ClockInOutTransactionDTO(ClockInOutTransaction transaction)
        {
            Id = transaction.Id.Value;
            SiteId = transaction.SiteId;
            StaffId = transaction.StaffId;
            RosterId = transaction.RosterId;
            ActionId = transaction.ActionId;
            ActionType = transaction.ActionType;
            ActionMethod = transaction.ActionMethod;
            HappenedOn = transaction.HappenedOn;
            SignatureFilename = transaction.SignatureFilename;
            Temperature = transaction.Temperature;
        }

        public int Id { get; set; }
        public int SiteId { get; set; }
        public int StaffId { get; set; }
        public int RosterId  { get; set; }
        public int ActionId { get; set; }
        public string ActionType { get; set; }
        public string ActionMethod { get; set; }
        public DateTime HappenedOn { get; set; }
        public string SignatureFilename { get; set; }
        public decimal? Temperature { get; set; }

        /// <summary>
        /// Returns a new object on each call, so edits to the result do not flow back into this
        /// DTO.
        /// </summary>
        public ClockInOutTransaction GetDB()
        {
            return new ClockInOutTransaction()
            {
                Id = this.Id,
                SiteId = this.SiteId,
                StaffId = this.StaffId,
                RosterId = this.RosterId,
                ActionId = this.ActionId,
                ActionType = this.ActionType,
                ActionMethod = this.ActionMethod,
                HappenedOn = this.HappenedOn,
                SignatureFilename = this.SignatureFilename,
                Temperature = this.Temperature
            };
        }
    }
}
