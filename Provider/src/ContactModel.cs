/*
 * Holds a contact's details for a child, with read-only values rebuilt from them on each read.
 * ContactType is derived from Type and CanPickup through Provider.ContactType.Get, and
 * AdditionInformation uses it to decide whether the address is shown. HasAdditionInformation gates
 * AdditionInformation, which combines DisplayAddress with the name and value pairs in
 * DynamicAddress into multi-line text. Source picks a stored photo or the stock thumbnail.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Provider
{
    public class ContactModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public string UpdatedOn { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoName { get; set; }
        public string Relation { get; set; }
        public string OtherRelation { get; set; }
        public int Type { get; set; }
        public bool? CanPickup { get; set; }
        public string ActionOnAppear { get; set; }
        public string Landline { get; set; }
        public string Office { get; set; }
        public string Mobile { get; set; }
        public string Comment { get; set; }
        public bool IsCYFs { get; set; }
        public string CYFsInfo { get; set; }
        public bool IsInCustody { get; set; }
        public string CustodyInfo { get; set; }
        public string SocialWorkerId { get; set; }
        public bool IsActive { get; set; }
        public string StreetNum { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }

        public string ContactType {
            get {
                // The label depends on both Type and CanPickup, so changing either can change it,
                // and with it whether AdditionInformation includes the address.
                return Provider.ContactType.Get(this.Type, this.CanPickup);
            }
        }

        public IList<DynamicFieldData> DynamicAddress { get; set; }

        /// <summary>
        /// Made from FirstName and LastName, so a value set here is not kept.
        /// </summary>
        public string DisplayName {

            get { return string.Format("{0} {1}", FirstName ?? string.Empty, LastName ?? string.Empty); }
            set { }
        }

        public string DisplayAddress {

            get {
                return StringHelper.GetAddress(new string[]{StreetNum, Address, Suburb, City, Country, PostCode});
            }
        }

        public Xamarin.Forms.ImageSource Source
        {
            get
            {
                // The photo comes from the contact-profile media path; a null or empty PhotoName
                // falls back to the stock thumbnail.
                if (!string.IsNullOrEmpty(PhotoName))
                {
                    return Xamarin.Forms.ImageSource.FromFile(MediaStorage.GetLocalFilePath(MediaStorage.Type.ContactProfile, PhotoName));
                }
                else
                {
                    return Constants.ResProfileThumbnail;
                }
            }
        }

        public bool HasAdditionInformation {
            get {
                // False only when there are no dynamic fields (null or empty list) and
                // DisplayAddress is empty; either one alone makes it true.
                if(DynamicAddress == null || DynamicAddress.Count <= 0) {
                    if(string.IsNullOrEmpty(DisplayAddress))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string AdditionInformation {
            get {
                if(HasAdditionInformation) {
                    // The text starts with the AdditionInfo resource and a newline, and each later
                    // line begins with another newline, leaving a blank line after the header.
                    var information = string.Format("{0}\n", AppResources.AdditionInfo);
                    // The address line is added only when ContactType equals the Parent type, so a
                    // non-parent contact with an address but no dynamic fields gets just the
                    // header.
                    if(!string.IsNullOrEmpty(DisplayAddress) && this.ContactType.Equals(Provider.ContactType.Parent)) {
                        information += string.Format("\n{0}: {1}", AppResources.labelAddress, this.DisplayAddress);
                    }

                    if(DynamicAddress != null) {
                        // Each dynamic field adds one "Name: FieldValue" line in list order, even
                        // when its value is empty.
                        foreach(var da in DynamicAddress) {
                            information += string.Format("\n{0}: {1}", da.Name, da.FieldValue);
                        }
                    }
                    return information;
                }
                return string.Empty;
            }
        }
        public int ChildContactId { get; set; }
        public int ChildId { get; set; }

        public bool HasCustodyDoc { get; set; } = false;
    }
}
