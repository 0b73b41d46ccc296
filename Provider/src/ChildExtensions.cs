/*
 * Extension helpers for children and attendance records. They calculate an age, attach each child
 * to its attendance rows while setting the child's note and other flags, and choose which of three
 * status fields applies to a roll-call action name. None of the methods keeps state of its own
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Provider;
using static Provider.Constants;
using static Provider.RollCallBLL;

namespace Provider
{
    public static class ChildExtensions
    {

        /// <summary>
        /// Age in whole years: subtract the 29 Februarys from the birthday up to and including
        /// today's date, then divide by 365. For example, born 2000-03-01 with today 2010-03-01:
        /// 3652 days, minus the 29 Februarys of 2004 and 2008, gives 3650, and 3650/365 = 10 years.
        /// </summary>
        public static int GetAge(this DateTime today, DateTime birthday)
        {
            int birthYear = birthday.Year;


            int leapDays = 0;
            // The loop starts at the birth year, so the >= test skips a 29 February that falls
            // earlier in that year than the birthday. If the birth year is after today's year, the
            // loop runs zero times.
            for (int i = birthYear; i <= today.Year; i++)
            {
                if (DateTime.IsLeapYear(i) && new DateTime(i, 2, 29) >= birthday && new DateTime(i, 2, 29) <= today.Date)
                {
                    leapDays++;
                }
            }

            // The subtraction uses the full value of today, including its time of day, and
            // TimeSpan.Days keeps only whole days. A birthday after today gives negative days, and
            // integer division truncates toward zero, so a birthday less than a year ahead yields
            // 0.
            TimeSpan t = today.Subtract(birthday);
            int subtractDays = t.Days - leapDays;
            int years = (subtractDays / 365);

            return years;
        }


        /// <summary>
        /// Returns only attendances whose ChildId and SiteId match a child from the unfiltered
        /// child list; rows with no matching child are left out. The output follows the order of
        /// the child list, then the input order within each child.
        /// </summary>
        public static IList<AttendanceModel> AppendChild(this IList<AttendanceModel> attendanceList)
        {
            var childBLL = new ChildBLL();
            var childList = childBLL.GetAllWithNoFilter();
            var result = new List<AttendanceModel>();
            // This guard stops First() from throwing on an empty child list. With no children, the
            // result is simply empty.
            if(childList.Count() > 0)
            {
                // Notes are fetched once, for the site of the first child. A child is flagged only
                // when a note matches both its Id and its SiteId.
                var childNotes = new Version1.Business.Child().GetNotes(childList.First().SiteId);
                childList.ForEach(x => {
                    if (childNotes.Any(y => y.ChildId == x.Id && y.SiteId == x.SiteId))
                    {
                        x.HasChildNote = true;
                    }
                });
                childBLL.SetHasUnauthorized(childList, childList.First().SiteId, true);
                childBLL.SetHasMedical(childList, true);
            }

            foreach (var child in childList)
            {
                var matchedAttendances = attendanceList.Where(attendance =>
                {
                    if (attendance.ChildId == child.Id && attendance.SiteId == child.SiteId)
                    {
                        return true;
                    }
                    return false;
                }).Select(attendance => { attendance.Child = child; return attendance; }).ToList();
                result.AddRange(matchedAttendances);
            }
            return result;
        }


        /// <summary>
        /// Maps an action name to the status field that tracks it: plain sign in and out use
        /// RollCallStatus, pickup uses PickupStatus and drop off uses DeliveryStatus. A missing
        /// status reads as 0, and so does any action name not listed, which matches exactly and
        /// case-sensitively. Callers that compare against a threshold therefore treat both cases as
        /// not yet done.
        /// </summary>
        public static int RollCallStatus(this AttendanceModel attendance, string actionName)
        {
            switch(actionName)
            {
                case "Sign In":
                case "Sign Out":
                case "Sign In Done":
                case "Sign Out Done":
                    return attendance.RollCallStatus.GetValueOrDefault();
                case "Pickup Sign In":
                case "Pickup Sign In Done":
                case "Pickup Sign Out":
                case "Pickup Sign Out Done":
                    return attendance.PickupStatus.GetValueOrDefault();
                case "Drop Off Sign In":
                case "Drop Off Sign In Done":
                case "Drop Off Sign Out":
                case "Drop Off Sign Out Done":
                    return attendance.DeliveryStatus.GetValueOrDefault();
            }
            return 0;
        }
    }
}
