/*
 * Carries one value of a configurable field for an entity, along with the field's definition, and
 * converts it to a DynamicFieldData entity.
 */
using System;

namespace Provider
{
	public class DynamicFieldDTO
	{
		public int Id { get; set; }

		public int SiteId { get; set; }

		public int EntityId { get; set; }

		public string FieldValue { get; set; }

		public int DynamicFieldId { get; set; }

		public int HeadOfficeId { get; set; }

		public int EntityName { get; set; }

		public string Name { get; set; }

		public int DataType { get; set; }

		public bool IsRequired { get; set; }

		public bool IsEditable { get; set; }

		public bool FieldIndex { get; set; }

		public bool IsActive { get; set; }

		public DateTime UpdatedOn { get; set; }

		/// <summary>
		/// Copies every property as is, including the DTO's own SiteId and its DateTime UpdatedOn,
		/// so no current-site lookup or date formatting happens here.
		/// </summary>
		public DynamicFieldData GetDynamicFieldData() =>
			new DynamicFieldData
			{
				Id = Id,
				SiteId = SiteId,
				EntityId = EntityId,
				FieldValue = FieldValue,
				DynamicFieldId = DynamicFieldId,
				HeadOfficeId = HeadOfficeId,
				EntityName = EntityName,
				Name = Name,
				DataType = DataType,
				IsRequired = IsRequired,
				IsEditable = IsEditable,
				FieldIndex = FieldIndex,
				IsActive = IsActive,
				UpdatedOn = UpdatedOn
			};
	}
}
