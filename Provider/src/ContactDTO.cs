/*
 * Holds a contact person's names, phone numbers and address, plus the child links in Children. It
 * converts the contact part to a Contact entity for a site.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
	public class ContactDTO
	{	
		public int Id { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public string PhotoName { get; set; }

		public int Type { get; set; }

		public string Landline { get; set; }

		public string Office { get; set; }

		public string Mobile { get; set; }

		/// <summary>
		/// Not copied by GetContact; each ChildContactDTO here converts on its own through
		/// GetChildContact.
		/// </summary>
		public IList<ChildContactDTO> Children { get; set; }

		public string StreetNum { get; set; }

		public string Address { get; set; }

		public string Suburb { get; set; }

		public string City { get; set; }

		public string Country { get; set; }

		public string PostCode { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Falls back to App.CurrentSite for the site id, which the DTO does not hold itself.
		/// </summary>
		public Contact GetContact()
		{
			return GetContact(App.CurrentSite.Id);
		}

		public Contact GetContact(int siteId)
		{
			return new Contact
			{
				Id = Id,
				SiteId = siteId,
				FirstName = FirstName,
				LastName = LastName,
				PhotoName = PhotoName,
				Type = Type,
				Landline = Landline,
				Office = Office,
				Mobile = Mobile,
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
