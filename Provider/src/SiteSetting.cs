/*
 * Maps one settings row per site, keyed by SiteId. It holds the site's PIN, contact, SMS and
 * subsidy switches, company, time zone, rate, thresholds, temperature option, head office,
 * currency symbol, current time and initial-download flag.
 */
using System;
using SQLite;

namespace Provider
{
	public class SiteSetting
	{
        [PrimaryKey]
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
        public bool IsInitialDownload { get; set; }
    }
}
