/*
 * Picks whether a formatted value shows date, time or both.
 */
using System;

namespace Provider
{
    public enum DateFormat
    {
       DateOnly,
       DateAndTime,
       TimeOnly
    }
}
