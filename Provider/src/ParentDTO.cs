/*
 * Carries one flat parent payload and splits it into two new objects: a Parent keyed by Id and a
 * Contact keyed by ContactId. Both copy the same name, photo, phone and address fields. Each
 * builder has one overload that takes a site id and one that reads it from App.CurrentSite at call
 * time. The DTO itself is never modified.
 */
using System;

namespace Provider
{
	/// <summary>
	/// One parent payload fills both a Parent and its Contact record.
	/// </summary>
	public class ParentDTO
	{
		public int Id { get; set; }

		/// <summary>
		/// Becomes the Contact's Id and is also copied onto the Parent, which links the two
		/// records.
		/// </summary>
		public int ContactId { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string PhotoName { get; set; }

		public string Landline { get; set; }

		public string Office { get; set; }

		public string Mobile { get; set; }

		public string ReviewDate { get; set; }

		public bool? HasMissingSignature { get; set; }

		public bool? IsSubsidy { get; set; }

		public string StreetNum { get; set; }

		public string Address { get; set; }

		public string Suburb { get; set; }

		public string City { get; set; }

		public string Country { get; set; }

		public string PostCode { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		public Parent GetParent()
		{
			// Passes the current site's Id to the overload below.
			return GetParent(App.CurrentSite.Id);
		}

		public Parent GetParent(int siteId)
		{
			// Review date, signature, subsidy and UpdatedOn go only to the Parent, and IsSubsidy
			// is renamed IsInSubsidy here.
			return new Parent
			{
				Id = Id,
				SiteId = siteId,
				ContactId = ContactId,
				FirstName = FirstName,
				LastName = LastName,
				PhotoName = PhotoName,
				Landline = Landline,
				Office = Office,
				Mobile = Mobile,
				ReviewDate = ReviewDate,
				HasMissingSignature = HasMissingSignature,
				IsInSubsidy = IsSubsidy,
				UpdatedOn = UpdatedOn,
				IsActive = IsActive,
				StreetNum = StreetNum,
				Address = Address,
				Suburb = Suburb,
				City = City,
				Country = Country,
				PostCode = PostCode
			};
		}

		public Contact GetContact()
		{
			// Uses the same site lookup as GetParent(), so calls made under one current site give
			// both records the same SiteId.
			return GetContact(App.CurrentSite.Id);
		}

		/// <summary>
		/// Builds the parent's contact with Id taken from ContactId and Type fixed at Parent. UpdatedOn
		/// is not set here, unlike in GetParent.
		/// </summary>
		public Contact GetContact(int siteId)
		{
			return new Contact
			{
				Id = ContactId,
				SiteId = siteId,
				Type = (int)ContactTypeEnum.Parent,
				FirstName = FirstName,
				LastName = LastName,
				PhotoName = PhotoName,
				Landline = Landline,
				Office = Office,
				Mobile = Mobile,
				IsActive = IsActive,
				StreetNum = StreetNum,
				Address = Address,
				Suburb = Suburb,
				City = City,
				Country = Country,
				PostCode = PostCode
			};
		}
	}
}
