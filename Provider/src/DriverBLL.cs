/*
 * Builds the driver roll sheets for a date, grouped by school and then by program or by classroom.
 * Each public path first loads the day's data into DataManager.Instance. It then narrows the raw
 * attendance list to rows a driver may handle for the action, gets a status threshold from
 * GetRollCallStatusByAction, and keeps only children at feeder schools that allow pickup. The
 * grouped methods wrap those school lists into GroupViewModel entries for display and drop schools
 * with nothing to show.
 */
using System.Collections.Generic;
using System.Linq;
using Provider;
using System;
using System.Threading.Tasks;
using static Provider.RollCallBLL;
using System.Collections.ObjectModel;

namespace Provider
{
    public class DriverBLL : BaseBLL
    {
        /// <summary>
        /// Counts distinct children per school, not attendance rows: for example, three attendances
        /// for two children at one school give ChildrenCount 2. A child is kept only when its
        /// SchoolId matches a school of the current site that has CanPickUp set. Schools are
        /// grouped by both id and name.
        /// </summary>
        public IList<SchoolModel> GetAllowedPickupFeederSchool(IEnumerable<AttendanceModel> attendanceList)
        {
            var feederSchool = new SchoolBLL().Get(Settings.CurrentSiteId);
            return attendanceList.Select(x => x.Child)
                                 .Where(a => feederSchool.Where(f => f.CanPickUp && f.Id == a.SchoolId).Count() > 0)
                                 .GroupBy(x => new { Value = x.SchoolId.Value, x.SchoolName })
                                 .Select(x => new SchoolModel()
                                 {
                                     Id = x.Key.Value,
                                     Name = x.Key.SchoolName,
                                     ChildrenCount = x.GroupBy(c => c.Id).Count()
                                 })
                                .ToList();
        }

        public async Task<IList<SchoolModel>> GetRollSheetByProgram(DateTime selectedDate, string action)
        {
            // LoadList must finish before GetDriverAllowedAction runs, because that method reads
            // DataManager.Instance.RawList.
            await DataManager.Instance.LoadList(selectedDate);
            var driverAllowedAction = GetDriverAllowedAction(action);
            int rollcallStatus = 0;
            // This call sets rollcallStatus, which acts as the threshold: a child counts as
            // accounted for only when its status for the action is strictly above it.
            var totalAttendanceList = DataManager.Instance.GetRollCallStatusByAction(driverAllowedAction, action, out rollcallStatus);
            var schoolList = GetAllowedPickupFeederSchool(totalAttendanceList);
            foreach (var school in schoolList)
            {
                // This is a deferred query, so it runs again each time it is enumerated below.
                var schoolAttendanceList = totalAttendanceList.Where(x => x.Child.SchoolId == school.Id);
                // Every program is stamped with this school and with roll call as both its sign-in
                // and its sign-out method. ToList makes the stamping run once.
                var programList = DataManager.Instance.GetProgramList(schoolAttendanceList.ToList(), action, rollcallStatus)
                    .Select(x => { x.SchoolId = school.Id; x.SchoolName = school.Name; x.SignInMethodId = (int)SignInOutMethodEnum.RollCall; x.SignOutMethodId = (int)SignInOutMethodEnum.RollCall; return x; }).ToList();
                if (programList.Count() > 0)
                {
                    // The summary entry goes first and covers the whole school, counting distinct
                    // children. For example, children A and B with statuses 2 and 0 against a
                    // threshold of 1 give AccountedCount 1 and TotalCount 2.
                    ProgramModel allPrograms = new ProgramModel
                    {
                        Id = ProgramModel.ALLPROGRAMS_ID,
                        Name = AppResources.allPrograms,
                        SchoolId = school.Id,
                        SchoolName = school.Name,
                        SignInMethodId = (int)SignInOutMethodEnum.RollCall,
                        SignOutMethodId = (int)SignInOutMethodEnum.RollCall,
                        TotalCount = school.ChildrenCount,
                        AccountedCount = schoolAttendanceList.Where(c => c.RollCallStatus(action) > rollcallStatus).GroupBy(c => c.ChildId).Count()
                    };
                    programList.Insert(0, allPrograms);
                }
                school.ProgramList = programList;
            }
            return schoolList.ToList();
        }
        /// <summary>
        /// Follows the same steps as GetRollSheetByProgram, but asks SchoolBLL for classrooms
        /// instead of programs.
        /// </summary>
        public async Task<IList<SchoolModel>> GetRollSheetByClassroom(DateTime selectedDate, string action)
        {
            await DataManager.Instance.LoadList(selectedDate);
            var schoolBLL = new SchoolBLL();
            var driverAllowedAction = GetDriverAllowedAction(action);
            int rollcallStatus = 0;
            var totalAttendanceList = DataManager.Instance.GetRollCallStatusByAction(driverAllowedAction, action, out rollcallStatus);
            var schoolList = GetAllowedPickupFeederSchool(totalAttendanceList);
            foreach (var school in schoolList)
            {
                var schoolAttendanceList = totalAttendanceList.Where(x => x.Child.SchoolId == school.Id);
                var programList = new List<ProgramModel>();
                // Each classroom returned is stamped with the school and adds one all-programs
                // placeholder to programList. That list ends up with one entry per classroom.
                var classroomList = schoolBLL.GetClassroomList(schoolAttendanceList.ToList(), action, rollcallStatus).Select(x =>
                { x.SchoolId = school.Id;
                    x.SchoolName = school.Name;
                    var programModel = new ProgramModel { Id = ProgramModel.ALLPROGRAMS_ID, SignInMethodId = (int)SignInOutMethodEnum.RollCall, SignOutMethodId = (int)SignInOutMethodEnum.RollCall }; programList.Add(programModel); return x; }).ToList();
                if (classroomList.Count() > 0)
                {
                    ClassroomModel allClassroom = new ClassroomModel
                    {
                        IsAllClassroom = true,
                        Name = AppResources.allClassrooms,
                        SchoolId = school.Id,
                        SchoolName = school.Name,
                        TotalCount = school.ChildrenCount,
                        AccountedCount = schoolAttendanceList.Where(c => c.RollCallStatus(action) > rollcallStatus).GroupBy(c => c.ChildId).Count()
                    };
                    // When any classroom exists, the list is cleared and then holds only the
                    // all-classrooms summary, so ClassroomList keeps no per-classroom entries.
                    classroomList.Clear();
                    classroomList.Insert(0, allClassroom);
                }
                school.ProgramList = programList;
                school.ClassroomList = classroomList;
            }
            return schoolList.ToList();
        }

        /// <summary>
        /// A school whose ProgramList is null or empty gets no group, so an empty result means no
        /// school had programs.
        /// </summary>
        public async Task<ObservableCollection<GroupViewModel<SchoolModel>>> GetGrouppedRollSheetByProgram(DateTime selectedDate, string actionName)
        {
            var result = new ObservableCollection<GroupViewModel<SchoolModel>>();
            var schoolList = await GetRollSheetByProgram(selectedDate, actionName);
            foreach(var school in schoolList)
            {
                GroupViewModel<SchoolModel> groupViewModel = new GroupViewModel<SchoolModel>
                {
                    Data = school,
                    LongName = school.Name,
                    ShortName = "",
                };
                if(school.ProgramList != null && school.ProgramList.Count() > 0)
                {
                    foreach(var program in school.ProgramList)
                    {
                        groupViewModel.Add(new ProgramViewModel(program) { DisplayName = program.Name });
                    }
                    result.Add(groupViewModel);
                }
            }
            return result;
        }

        public async Task<ObservableCollection<GroupViewModel<SchoolModel>>> GetGrouppedRollSheetByClassroom(DateTime selectedDate, string actionName)
        {
            var result = new ObservableCollection<GroupViewModel<SchoolModel>>();
            var schoolList = await GetRollSheetByClassroom(selectedDate, actionName);
            foreach (var school in schoolList)
            {
                GroupViewModel<SchoolModel> groupViewModel = new GroupViewModel<SchoolModel>
                {
                    Data = school,
                    LongName = school.Name,
                    ShortName = "",
                };
                if (school.ClassroomList != null && school.ClassroomList.Count() > 0)
                {
                    foreach (var classroom in school.ClassroomList)
                    {
                        // A classroom with a null or empty name is shown under
                        // AppResources.labelUnknown.
                        groupViewModel.Add(new ClassroomViewModel(classroom) { DisplayName = string.IsNullOrEmpty(classroom.Name) ? AppResources.labelUnknown : classroom.Name });
                    }
                    result.Add(groupViewModel);
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the pickup or drop-off permission from the action name. A row is kept when that
        /// flag is true and the child has a SchoolId; a missing flag counts as not allowed. Any
        /// other kind of action returns an empty list. The rows are sorted by school id.
        /// </summary>
        private IList<AttendanceModel> GetDriverAllowedAction(string actionName)
        {
            ActionTakenFrom actionBy = new RollCallBLL().GetActionTakenFrom(actionName);
            // With no filter given, the app's current filter is used.
            return DataManager.Instance.RawList.Filter()
                                .Where(x =>
                                {
                                    switch (actionBy)
                                    {
                                        case ActionTakenFrom.Pickup: return (x.AllowDriverPickup.HasValue && x.Child.SchoolId != null) ? x.AllowDriverPickup.Value : false;
                                        case ActionTakenFrom.Delivery: return (x.AllowDriverDropOff.HasValue && x.Child.SchoolId != null) ? x.AllowDriverDropOff.Value : false;
                                        default: return false;
                                    }
                                })
                                .OrderBy(x => x.Child.SchoolId).ToList();
        }
    }
}
