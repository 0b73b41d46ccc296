/*
 * Builds the grouped staff list for one day. It asks the StaffManagement API layer for that day's
 * staff and makes one group per staff member, labelled with their first and last name joined by a
 * space. Each group is filled with roster view models. A failed fetch returns an empty collection
 * rather than throwing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.Version1
{
    public partial class Business
    {
        public class Staff
        {
            public async Task<ObservableCollection<GroupViewModel<object>>> GetStaffClockingDetail(DateTime day, int orgId)
            {
                // orgId is passed as the first argument, which GetClockInOutByDay treats as the
                // site id.
                var result = await new ApiServer.StaffManagement().GetClockInOutByDay(orgId, day);

                ObservableCollection<GroupViewModel<object>> collection = new ObservableCollection<GroupViewModel<object>>();

                if (result.IsSuccess)
                {
                    foreach (var staff in result.Data)
                    {
                        GroupViewModel<object> group = new GroupViewModel<object>()
                        {
                            LongName = string.Join(" ", staff.FirstName, staff.LastName),
                        };

                        // Staff with no rosters produce no group at all, so they never appear in
                        // the result.
                        if (staff.Rosters.Count > 0)
                        {
                            // An argument-less RosterViewModel goes in first, ahead of one entry
                            // per roster.
                            group.Add(new RosterViewModel());

                            foreach (var roster in staff.Rosters)
                            {
                                group.Add(new RosterViewModel(roster));
                            }
                            if (group.Count > 0) { collection.Add(group); }
                        }
                    }
                }

                return collection;
            }
        }
    }
}
