/*
 * Describes a school with its location, contact details and pickup settings, and converts it to a
 * FeederSchool entity.
 */
namespace Provider
{
    public class FeederSchoolDTO
    { 
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Coordinates are nullable decimals, so a school without a known position converts with
        /// null rather than zero.
        /// </summary>
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string City { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string PickUpLocation { get; set; }
        public bool CanPickUp { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// Takes the site from the DTO's own SiteId, not App.CurrentSite, and passes UpdatedOn
        /// through as the same string. Each call returns a new object.
        /// </summary>
        public FeederSchool GetFeederSchool()
        {
            return new FeederSchool()
            {
                Id = Id,
                SiteId = SiteId,
                Name = Name,
                Longitude = Longitude,
                Latitude = Latitude,
                Address = Address,
                Suburb = Suburb,
                City = City,  
                PhoneNumber = PhoneNumber, 
                Email = Email,  
                Notes = Notes,
                PickUpLocation = PickUpLocation,   
                CanPickUp = CanPickUp,
                UpdatedOn = UpdatedOn,
                IsActive = IsActive
            };
        }
    }
}
