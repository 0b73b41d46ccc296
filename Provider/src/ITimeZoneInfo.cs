/*
 * Wraps time zone queries: listing system zones and their standard names, finding a zone by id,
 * converting a UTC time into a zone, and reading a zone's id.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public interface ITimeZoneInfo
    {
        IReadOnlyCollection<TimeZoneInfo> GetSystemTimeZones();

        IList<string> GetSystemTimeZoneStandardNames();

        TimeZoneInfo FindSystemTimeZoneById(string id);

        DateTime ConvertTimeFromUtc(DateTime utcTime, TimeZoneInfo timeZone);

        string GetTimeZoneInfoId(TimeZoneInfo timeZone);
    }
}
