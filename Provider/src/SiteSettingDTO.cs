/*
 * Holds a site's settings as received, including contact, messaging, timezone, threshold,
 * temperature, rate and currency values, and exposes them as a SiteSetting through a property that
 * copies every field.
 */
using System;
namespace Provider
{
    public class SiteSettingDTO
    {
        public int SiteId { get; set; }
        public string MasterPin { get; set; }
        public string ContactName { get; set; }
        public string ContactNumber { get; set; }
        public bool IsSMSEnabled { get; set; }
        public string CompanyName { get; set; }
        public string Timezone { get; set; }
        public decimal? ExtraMinRate { get; set; }
        public int? BeforeThreshold { get; set; }
        public int? AfterThreshold { get; set; }
        public int? TemperatureOption { get; set; }
        public int HeadOfficeId { get; set; }
        public string HeadOfficeName { get; set; }
        public bool IsSubsidyEnabled { get; set; }
        public string CurrencySymbol { get; set; }
        public DateTime CurrentDateTime { get; set; }
        /// <summary>
        /// A new SiteSetting is built on every read, so edits to a returned object never reach this
        /// DTO and two reads give two separate objects; CurrentDateTime is passed on without
        /// conversion.
        /// </summary>
        public SiteSetting SiteSetting {
            get {
                return new SiteSetting
                {
                    SiteId = SiteId,
                    MasterPin = MasterPin,
                    ContactName = ContactName,
                    ContactNumber = ContactNumber,
                    IsSMSEnabled = IsSMSEnabled,
                    CompanyName = CompanyName,
                    Timezone = Timezone,
                    ExtraMinRate = ExtraMinRate,
                    BeforeThreshold = BeforeThreshold,
                    AfterThreshold = AfterThreshold,
                    TemperatureOption = TemperatureOption,
                    HeadOfficeId = HeadOfficeId,
                    HeadOfficeName = HeadOfficeName,
                    IsSubsidyEnabled = IsSubsidyEnabled,
                    CurrencySymbol = CurrencySymbol,
                    CurrentDateTime = CurrentDateTime
                };
            }
        }
    }
}
