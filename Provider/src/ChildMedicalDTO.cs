/*
 * Carries one medical condition of a child, with symptoms, severity, treatment and doctor details,
 * and converts it to a ChildMedical entity for a given site.
 */
namespace Provider
{
	public class ChildMedicalDTO
	{
		public int Id { get; set; }

		public int ChildId { get; set; }

		public string Name { get; set; }

		public string Symptoms { get; set; }

		public string Severity { get; set; }

		public string Description { get; set; }

		public string MedicationDesc { get; set; }

		public string Treatment { get; set; }

		public string TreatmentDesc { get; set; }

		public string DoctorName { get; set; }

		public string DoctorContact { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Defaults the site to App.CurrentSite, which must be set first. The overload below takes
		/// the site id from the caller and copies all other fields unchanged.
		/// </summary>
		public ChildMedical GetChildMedical()
		{
			return GetChildMedical(App.CurrentSite.Id);
		}

		public ChildMedical GetChildMedical(int siteId)
		{
			return new ChildMedical
			{
				Id = Id,
				SiteId = siteId,
				ChildId = ChildId,
				Name = Name,
				Symptoms = Symptoms,
				Severity = Severity,
				Description = Description,
				MedicationDesc = MedicationDesc,
				Treatment = Treatment,
				TreatmentDesc = TreatmentDesc,
				DoctorName = DoctorName,
				DoctorContact = DoctorContact,
				UpdatedOn = UpdatedOn,
				IsActive = IsActive
			};
		}
	}
}
