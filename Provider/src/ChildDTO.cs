/*
 * Carries a child's profile, health flags, school and address details and maps them one to one
 * onto a Child entity. The DTO has no site field, so the site is supplied at conversion, either
 * from App.CurrentSite or by the caller. The nullable booleans and ids stay nullable through the
 * mapping, so an unknown answer remains null rather than becoming false or zero.
 */
using System;

namespace Provider
{
	public class ChildDTO
	{
		public int Id { get; set; }

		public int ParentId { get; set; }

		public int? GenderId { get; set; }

		public string Ethnicity { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string KnownName { get; set; }

		public string PhotoName { get; set; }

		public DateTime? DOB { get; set; }

		public int? SchoolId { get; set; }

		public string SchoolName { get; set; }

		public bool? WearsGlasses { get; set; }

		public bool? HearingAid { get; set; }

		public string Instruction { get; set; }

		public bool? IsVegetarian { get; set; }

		public bool? IsGlutenFree { get; set; }

		public bool? IsImmunized { get; set; }

		public bool? IsUseEpiPen { get; set; }

		public bool? IsUseInhaler { get; set; }

		public string LanguageSpoken { get; set; }

		public bool? IsTetanusImmunised { get; set; }

		public string SwimmingCompetency { get; set; }

		public bool? AllowPhotoTag { get; set; }

		public string Year { get; set; }

		public string DoctorName { get; set; }

		public string DoctorContact { get; set; }

		public string Classroom { get; set; }

		public string StreetNum { get; set; }

		public string Address { get; set; }

		public string Suburb { get; set; }

		public string City { get; set; }

		public string Country { get; set; }

		public string PostCode { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Reads App.CurrentSite.Id at call time, so the result depends on which site is current
		/// when the conversion happens.
		/// </summary>
		public Child GetChild()
		{
			return GetChild(App.CurrentSite.Id);
		}

		/// <summary>
		/// Every property is copied. IsUseEpiPen lands on the entity's IsUseEpipen, whose name
		/// differs only in letter case, and UpdatedOn passes through as text without parsing.
		/// </summary>
		public Child GetChild(int siteId)
		{
			return new Child
			{
				Id = Id,
				SiteId = siteId,
				ParentId = ParentId,
				GenderId = GenderId,
				Ethnicity = Ethnicity,
				FirstName = FirstName,
				LastName = LastName,
				KnownName = KnownName,
				PhotoName = PhotoName,
				DOB = DOB,
				SchoolId = SchoolId,
				SchoolName = SchoolName,
				WearsGlasses = WearsGlasses,
				HearingAid = HearingAid,
				Instruction = Instruction,
				IsVegetarian = IsVegetarian,
				IsGlutenFree = IsGlutenFree,
				IsImmunized = IsImmunized,
				IsUseEpipen = IsUseEpiPen,
				IsUseInhaler = IsUseInhaler,
				LanguageSpoken = LanguageSpoken,
				IsTetanusImmunised = IsTetanusImmunised,
				SwimmingCompetency = SwimmingCompetency,
				AllowPhotoTag = AllowPhotoTag,
				Year = Year,
				DoctorName = DoctorName,
				DoctorContact = DoctorContact,
				Classroom = Classroom,
				StreetNum = StreetNum,
				Address = Address,
				Suburb = Suburb,
				City = City,
				Country = Country,
				PostCode = PostCode,
				UpdatedOn = UpdatedOn,
				IsActive = IsActive
			};
		}
	}
}
