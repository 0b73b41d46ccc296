/*
 * Carries a head count and its per-child lines between HeadCountModel and HeadCountLineModel
 * objects. The model constructor copies the header fields and wraps each line in a
 * HeadCountLineDTO. The HeadCountModel and HeadCountLinesModel properties go the other way; the
 * header model they build carries no lines, so callers read the two properties separately. A null
 * line list stays null in both directions rather than becoming empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class HeadCountDTO
    {
        /// <summary>
        /// Leaves every property at its default, for callers that fill the object through its
        /// setters.
        /// </summary>
        public HeadCountDTO()
        {

        }

        public HeadCountDTO(HeadCountModel model)
        {
            Id = model.Id;
            Guid = model.Guid;
            TypeId = model.TypeId;
            Name = model.Name;
            Description = model.Description;
            SiteId = model.SiteId;
            ProgramName = model.ProgramName;
            GroupName = model.GroupName;
            SessionName = model.SessionName;
            TotalCount = model.TotalCount;
            AccountedCount = model.AccountedCount;
            HeadCountOn = model.HeadCountOn;
            HeadCountBy = model.HeadCountBy;

            // Keeps line order, so a model with three lines yields three DTOs in the same
            // positions.
            HeadCountLines = model.HeadCountLines == null ? null : model.HeadCountLines.Select(x => new HeadCountLineDTO(x)).ToList();
        }

		public int Id { get; set; }
        public string Guid { get; set; }
        public int TypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SiteId { get; set; }
        public string ProgramName { get; set; }
        public string GroupName { get; set; }
        public string SessionName { get; set; }
        public int TotalCount { get; set; }
        public int AccountedCount { get; set; }
        public DateTime HeadCountOn { get; set; }
        public string HeadCountBy { get; set; }

        public IList<HeadCountLineDTO> HeadCountLines { get; set; }

        /// <summary>
        /// Builds a new model on every read, so changes made to it are not written back into this
        /// DTO.
        /// </summary>
        public HeadCountModel HeadCountModel
        {
            get
            {
                return new HeadCountModel()
                {
                    Id = Id,
                    Guid = Guid,
                    TypeId = TypeId,
                    Name = Name,
                    Description = Description,
                    SiteId = SiteId,
                    ProgramName = ProgramName,
                    GroupName = GroupName,
                    SessionName = SessionName,
                    TotalCount = TotalCount,
                    AccountedCount = AccountedCount,
                    HeadCountBy = HeadCountBy,
                    HeadCountOn = HeadCountOn
                };
            }
        }

        /// <summary>
        /// Returns null when HeadCountLines is null. Otherwise it returns a new list with one model
        /// per line, each built through HeadCountLineModel.
        /// </summary>
        public List<HeadCountLineModel> HeadCountLinesModel
        {
            get
            {
                if (HeadCountLines != null)
                {
                    var lines = new List<HeadCountLineModel>();

                    foreach (var c in HeadCountLines)
                    {
                        lines.Add(c.HeadCountLineModel);
                    }

                    return lines;
                }

                return null;
            }
        }
    }
}
