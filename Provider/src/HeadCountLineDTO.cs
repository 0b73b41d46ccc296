/*
 * Carries one line of a head count and converts between HeadCountLineModel and itself. It ties a
 * child and an attendance to their parent head count by both numeric id and guid.
 */
using System;

namespace Provider
{
    public class HeadCountLineDTO
    {
        /// <summary>
        /// Parameterless, so an empty instance can be filled through setters.
        /// </summary>
        public HeadCountLineDTO()
        {

        }

        /// <summary>
        /// Copies every property of the model that this DTO declares; the model's IsActive has no
        /// counterpart here and is not read.
        /// </summary>
        public HeadCountLineDTO(HeadCountLineModel model)
        {
            Id = model.Id;
            Guid = model.Guid;
            HeadCountId = model.HeadCountId;
            HeadCountGuid = model.HeadCountGuid;
            ChildId = model.ChildId;
            ChildName = model.ChildName;
            ChildPhoto = model.ChildPhoto;
            AttendanceId = model.AttendanceId;
            IsAccounted = model.IsAccounted;
            Notes = model.Notes;
            DayCount = model.DayCount;
            HeadCountOn = model.HeadCountOn;
            HeadCountBy = model.HeadCountBy;
            Status = model.Status;

            Temperature = model.Temperature;
        }

        public int Id { get; set; }
        public string Guid { get; set; }
        public int HeadCountId { get; set; }
        public string HeadCountGuid { get; set; }
        /// <summary>
        /// ChildId, AttendanceId and DayCount are nullable, so a line can exist without pointing at
        /// a child or an attendance.
        /// </summary>
        public int? ChildId { get; set; }
        public string ChildName { get; set; }
        public string ChildPhoto { get; set; }
        public int? AttendanceId { get; set; }
        public bool IsAccounted { get; set; }
        public string Notes { get; set; }
        public int? DayCount { get; set; }
        public DateTime HeadCountOn { get; set; }
        public string HeadCountBy { get; set; }
        public int Status { get; set; }

        public decimal? Temperature { get; set; }

        /// <summary>
        /// Builds a fresh model on each read. IsActive is set to true on every model built here,
        /// whatever the source model had, since the DTO holds no active flag.
        /// </summary>
        public HeadCountLineModel HeadCountLineModel
        {
            get
            {
                return new HeadCountLineModel()
                {
                    Guid = Guid,
                    HeadCountGuid = HeadCountGuid,
                    Id = Id,
                    HeadCountId = HeadCountId,
                    ChildId = ChildId,
                    ChildName = ChildName,
                    DayCount = DayCount,
                    ChildPhoto = ChildPhoto,
                    AttendanceId = AttendanceId,
                    IsAccounted = IsAccounted,
                    Notes = Notes,
                    HeadCountOn = HeadCountOn,
                    HeadCountBy = HeadCountBy,
                    Status = Status,

                    Temperature = Temperature,
					IsActive = true
                };
            }
        }
    }
}
