/*
 * Builds the daily attendance summaries shown per program and per child. GetProgram loads a date's
 * attendance rows through DataManager and narrows them with Filter() and ApplyFilter. It then
 * splits them into regular-category programs and Spt-based programs, and GetSessionSummary gives
 * each program its per-session counts. GetGrouppedDailySummary turns those programs into view
 * groups, while GetChildrenSummary and GetChildSummary regroup attendances per child using
 * ProgramBLL. DataManager.Instance is shared state: the summary paths await LoadList before
 * reading RawList, and the child paths read whatever GetAttendances holds at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Provider
{
    public class DailySummaryBLL
    {
        /// <summary>
        /// Program category type ids compared with AttendanceModel.ProgramCategoryTypeId. They
        /// decide which summary method takes a row and which grouping GetSessionSummary applies. A
        /// row whose type matches none of the four is left out of both GetRegularSummaries and
        /// GetOtherSummaries.
        /// </summary>
        private const int RegularProgramTypeId = 1145;
        private const int OshcProgramTypeId = 1146;
        private const int VacProgramTypeId = 1147;
        private const int AOshcProgramTypeId = 1148;

        /// <summary>
        /// Choices for ApplyFilter; Clear, like any value without its own case, returns the list
        /// unfiltered.
        /// </summary>
        public enum Filter
        {
            ChildNotes,
            Medical,
            Dietary,
            Birthdays,
            NewChild,
            Unauthorized,
            Clear
        } 

        /// <summary>
        /// Localized labels for a picker, built anew on each read. Their order differs from the
        /// enum order, so map a label back with GetFilter(string) rather than by index.
        /// </summary>
        public string[] Filters
        {
            get
            {
                return new string[]
                {
                    AppResources.filterBirthdays,
                    AppResources.filterChildNotes,
                    AppResources.filterDietary,                    
                    AppResources.filterMedical,
                    AppResources.filterNewChild,
                    AppResources.filterUnauthorized,
                    AppResources.filterNoFilter
                };
            }
        }      

        /// <summary>
        /// Maps a localized label back to its Filter using string.Equals, an exact ordinal
        /// comparison. filterString must not be null, since Equals is called on it. A label that
        /// matches none of the resources falls back to Clear, the same result as the no-filter
        /// label.
        /// </summary>
        public Filter GetFilter(string filterString)
        {
            if (filterString.Equals(AppResources.filterNewChild))
            {
                return Filter.NewChild;
            }
            else if (filterString.Equals(AppResources.filterUnauthorized))
            {
                return Filter.Unauthorized;
            }
            else if (filterString.Equals(AppResources.filterChildNotes))
            {
                return Filter.ChildNotes;
            }
            else if (filterString.Equals(AppResources.filterMedical))
            {
                return Filter.Medical;
            }
            else if (filterString.Equals(AppResources.filterDietary))
            {
                return Filter.Dietary;
            }
            else if (filterString.Equals(AppResources.filterBirthdays))
            {
                return Filter.Birthdays;
            }
            else if (filterString.Equals(AppResources.filterNoFilter))
            {
                return Filter.Clear;
            }

            return Filter.Clear;
        }

        /// <summary>
        /// Inverse of GetFilter(string). Returns the no-filter label for Clear and for any value
        /// outside the enum.
        /// </summary>
        public string GetFilter(Filter filter)
        {
            switch (filter)
            {
                case Filter.Birthdays:
                    return AppResources.filterBirthdays;
                case Filter.Unauthorized:
                    return AppResources.filterUnauthorized;                    
                case Filter.ChildNotes:
                    return AppResources.filterChildNotes;                    
                case Filter.Clear:
                    return AppResources.filterNoFilter;
                case Filter.Dietary:
                    return AppResources.filterDietary;
                case Filter.Medical:
                    return AppResources.filterMedical;                    
                case Filter.NewChild:
                    return AppResources.filterNewChild;
                default:
                    return AppResources.filterNoFilter;
            }            
        }

        /// <summary>
        /// Returns a new list of the rows that match the filter. Every case except ChildNotes reads
        /// x.Child, so those rows need a non-null Child. For Clear or any unlisted value the same
        /// list instance is returned, so changing the result changes the input.
        /// </summary>
        public IList<AttendanceModel> ApplyFilter(IList<AttendanceModel> unFilteredList, Filter filter)
        {
            switch (filter)
            {
                case Filter.Birthdays:
                    return unFilteredList.Where(x => x.Child.IsBirthday).ToList();
                case Filter.Medical:
                    return unFilteredList.Where(x => 
                    {
                        // A null HasMedical counts as no medical flag, so that row is dropped.
                        if (x.Child.HasMedical == null)
                        {
                            return false;
                        }
                        return x.Child.HasMedical.Value;                        
                    }).ToList();
                case Filter.NewChild:
                    return unFilteredList.Where(x => !string.IsNullOrEmpty(x.Child.NewChildFlagImage)).ToList();
                case Filter.Dietary:
                    return unFilteredList.Where(x => 
                    {
                        // A row is kept when it has dietary instructions or is marked vegetarian
                        // or gluten free, with null flags counting as false. Example: no
                        // instruction, IsVegetarian null and IsGlutenFree true keeps the row.
                        if (string.IsNullOrEmpty(x.Child.Instruction) && 
                            (x.Child.IsVegetarian == null || x.Child.IsVegetarian.Value == false) && 
                            (x.Child.IsGlutenFree == null || x.Child.IsGlutenFree.Value == false))
                        {
                            return false;
                        }

                        return true;
                    }).ToList();
                case Filter.ChildNotes:
                    // Child notes come from the attendance row's Description, not from the child
                    // record.
                    return unFilteredList.Where(x => !string.IsNullOrEmpty(x.Description)).ToList();
                case Filter.Unauthorized:
                    return unFilteredList.Where(x =>
                    {
                        // A null HasUnauthorized is treated as not unauthorized.
                        if (x.Child.HasUnauthorized == null)
                        {
                            return false;
                        }
                        return x.Child.HasUnauthorized.Value;                        
                    }).ToList();
                default:
                    return unFilteredList;                    
            }            
        }

        /// <summary>
        /// RawList is read only after LoadList for selectedDate has completed. Rows pass through
        /// Filter() and then ApplyFilter, so each program's TotalCount and session counts reflect
        /// only the chosen filter. Regular programs come first in the Union result, then the
        /// others.
        /// </summary>
        public async Task<IList<ProgramModel>> GetProgram(DateTime selectedDate, Filter filter)
        {
            await DataManager.Instance.LoadList(selectedDate);

            var attendanceList = DataManager.Instance.RawList.Filter();

            attendanceList = ApplyFilter(attendanceList, filter);                        

            var regularSummaries = GetRegularSummaries(attendanceList);
            var otherSummaries = GetOtherSummaries(attendanceList);

            var summaryList = regularSummaries.Union(otherSummaries).ToList();
         
            return summaryList;
        }

        /// <summary>
        /// Same steps as GetProgram but with neither Filter() nor ApplyFilter, so the counts cover
        /// every row in RawList.
        /// </summary>
        public async Task<IList<ProgramModel>> GetProgramWithNoChildGroupFilter(DateTime selectedDate)
        {
            await DataManager.Instance.LoadList(selectedDate);

            var attendanceList = DataManager.Instance.RawList;

            var regularSummaries = GetRegularSummaries(attendanceList);
            var otherSummaries = GetOtherSummaries(attendanceList);

            var summaryList = regularSummaries.Union(otherSummaries).ToList();

            return summaryList;
        }

        /// <summary>
        /// Wraps each program from GetProgram in a group whose header is the name, " - ", and
        /// formatTotal2 filled with TotalCount. The group holds one SummaryViewModel per session. A
        /// program with a null or empty SessionSummaryList gets no group.
        /// </summary>
        public async Task<ObservableCollection<GroupViewModel<ProgramModel>>> GetGrouppedDailySummary(DateTime selectedDate, Filter filter)
        {
            var groupedData = new ObservableCollection<GroupViewModel<ProgramModel>>();            

            var summaryList = await GetProgram(selectedDate, filter);

            foreach (var program in summaryList)
            {
                string strTotal2 = string.Format(AppResources.formatTotal2, program.TotalCount);

                GroupViewModel<ProgramModel> programGroup = new GroupViewModel<ProgramModel>()
                {
                    HasButton = true,
                    ButtonName = AppResources.labelView,                    
                    Data = program,
                    LongName = string.Format("{0} - {1}", program.Name, strTotal2),
                    ShortName = ""
                };

                if (program.SessionSummaryList != null && program.SessionSummaryList.Count() > 0)
                {                    
                    foreach (var session in program.SessionSummaryList)
                    {
                        programGroup.Add(new SummaryViewModel(session));
                    }

                    groupedData.Add(programGroup);
                }
            }

            return groupedData;
        }

        /// <summary>
        /// Builds at most one view model for childId from the attendances DataManager currently
        /// holds, without loading data or applying a filter. The child object is taken from the
        /// first matching attendance. Programs are sorted by Name and their sessions by
        /// SessionName, each session being cast to SessionModel for that sort. An empty collection
        /// means the child has no attendance rows.
        /// </summary>
        public ObservableCollection<ChildSummaryViewModel> GetChildSummary(int childId, ProgramModel session, DateTime date)
        {
            var programBLL = new ProgramBLL();
            var attendanceList = DataManager.Instance.GetAttendances();

            var childViewModel = new ObservableCollection<ChildSummaryViewModel>();

            var attendances = attendanceList.Where(a => a.ChildId == childId).ToList();

            // Guards First() below, which throws on an empty sequence.
            if (attendances.Count() > 0)
            {
                var childRegPrograms = new List<ProgramModel>();
                var regularPrograms = programBLL.GetRegularPrograms(attendances);
                var otherPrograms = programBLL.GetOtherPrograms(attendances);

                childRegPrograms = regularPrograms.Union(otherPrograms).ToList().OrderBy(p => p.Name).ToList();

                foreach (var program in childRegPrograms)
                {
                    program.Sessions = programBLL.GetSessionByProgram(attendances, program).OrderBy(s => ((SessionModel)s).SessionName).ToList();
                }

                childViewModel.Add(new ChildSummaryViewModel(attendances.Select(x => x.Child).First(), childRegPrograms, attendances));
            }

            return childViewModel;
        }

        /// <summary>
        /// Returns one view model per child from GetChildList's result after Filter(), keeping only
        /// children that still have attendances after ApplyFilter. The filter narrows the child
        /// list this way: children whose rows all fail it are omitted. Output keeps the order in
        /// which Filter() yields the children.
        /// </summary>
        public async Task<ObservableCollection<ChildSummaryViewModel>> GetChildrenSummary(ProgramModel session, DateTime date, Filter filter)
        {
            var programBLL = new ProgramBLL();

            var unfilteredList = await DataManager.Instance.GetChildList(session, date, "");
            // The filter is applied to attendance rows, not to the children, and this list is
            // searched once per child below.
            var attendanceList = ApplyFilter(DataManager.Instance.GetAttendances(), filter);

            var childViewModel = new ObservableCollection<ChildSummaryViewModel>();

            foreach (var child in unfilteredList.Filter())
            {
                var attendances = attendanceList.Where(a => a.ChildId == child.Id).ToList();

                if (attendances.Count() > 0)
                {
                    var childRegPrograms = new List<ProgramModel>();
                    var regularPrograms = programBLL.GetRegularPrograms(attendances);
                    var otherPrograms = programBLL.GetOtherPrograms(attendances);

                    childRegPrograms = regularPrograms.Union(otherPrograms).ToList().OrderBy(p => p.Name).ToList();
                   
                    foreach(var program in childRegPrograms)
                    {
                        program.Sessions = programBLL.GetSessionByProgram(attendances, program).OrderBy(s => ((SessionModel)s).SessionName).ToList();                        
                    }
              
                    childViewModel.Add(new ChildSummaryViewModel(child, childRegPrograms, attendances));
                }
            }

            return childViewModel;
        }

        /// <summary>
        /// Groups regular-type rows into ProgramModels keyed by category. The key also includes
        /// code, name and the sign-in and sign-out method ids, so one category whose rows differ in
        /// method yields separate ProgramModels with the same Id. TotalCount counts distinct
        /// children: rows for children 5, 5 and 7 give 2.
        /// </summary>
        private IList<ProgramModel> GetRegularSummaries(IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.ProgramCategoryTypeId == RegularProgramTypeId)
                .GroupBy(x => new { x.ProgramCategoryTypeId, x.ProgramCategoryId, x.ProgramCategoryCode, x.ProgramCategoryName, x.SignInMethodId, x.SignOutMethodId })
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.ProgramCategoryId,
                    TypeId = g.Key.ProgramCategoryTypeId.GetValueOrDefault(),
                    Name = g.Key.ProgramCategoryName,                    
                    TotalCount = g.GroupBy(c => c.ChildId).Count(),
                    SessionSummaryList = GetSessionSummary(g.Key.ProgramCategoryTypeId.GetValueOrDefault(), g.Key.ProgramCategoryId, g.Key.ProgramCategoryName, g.ToList())
                }).ToList();
        }

        /// <summary>
        /// Groups rows of the other three types by SptId and SptName, so Id and Name come from the
        /// Spt fields rather than the category. The sign-in and sign-out method ids split groups as
        /// they do in GetRegularSummaries.
        /// </summary>
        private IList<ProgramModel> GetOtherSummaries(IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList
                .Where(x => x.ProgramCategoryTypeId == OshcProgramTypeId || x.ProgramCategoryTypeId == VacProgramTypeId || x.ProgramCategoryTypeId == AOshcProgramTypeId)
                .GroupBy(x => new { x.ProgramCategoryTypeId, x.SptId, x.SptName, x.SignInMethodId, x.SignOutMethodId })
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.SptId,
                    TypeId = g.Key.ProgramCategoryTypeId.GetValueOrDefault(),
                    Name = g.Key.SptName,
                    TotalCount = g.GroupBy(c => c.ChildId).Count(),
                    SessionSummaryList = GetSessionSummary(g.Key.ProgramCategoryTypeId.GetValueOrDefault(), g.Key.SptId, g.Key.SptName, g.ToList())
                }).ToList();
        }

        /// <summary>
        /// Breaks one program's rows into SummaryModels, and every count here counts rows, not
        /// distinct children. A null IsMarkedAbsent counts as false. AbsentCount needs HasAttended
        /// false and a non-null AbsentReason, so an unattended row without a reason is in neither
        /// AttendedCount nor AbsentCount. SignoutCount counts rows with an ActualEnd. A type
        /// outside the four cases gives an empty list.
        /// </summary>
        private IList<SummaryModel> GetSessionSummary(int programTypeId, int programId, string sessionName, IList<AttendanceModel> attendanceList)
        {
            switch (programTypeId)
            {
                case RegularProgramTypeId:
                    // For regular programs programId is the category id and the sessions are the
                    // Spt entries beneath it. The rows passed in already share that category, so
                    // this Where keeps them all.
                    return attendanceList
                        .Where(x => x.ProgramCategoryId == programId)
                        .GroupBy(x => new { x.SptId, x.SptName })
                        .Select(x => new SummaryModel()
                        {
                            SessionId = x.Key.SptId,
                            SessionName = x.Key.SptName,
                            SessionTime = string.Empty,
                            MarkedAbsentCount = x.Count(a => a.IsMarkedAbsent.GetValueOrDefault()),
                            TotalCount = x.Count(),
                            AttendedCount = x.Count(a => a.HasAttended),
                            AbsentCount = x.Count(a => a.HasAttended == false && a.AbsentReason != null),
                            SignoutCount = x.Count(a => a.ActualEnd != null),
                        }).ToList();
                case OshcProgramTypeId:
                case AOshcProgramTypeId:
                    // Here programId is an SptId and sessions come from SessionId. SessionId.Value
                    // throws InvalidOperationException for a row with no SessionId.
                    return attendanceList
                        .Where(x => x.SptId == programId)
                        .GroupBy(x => new { x.SessionId, x.SessionName })
                        .Select(x => new SummaryModel()
                        {
                            SessionId = x.Key.SessionId.Value,
                            SessionName = x.Key.SessionName,
                            SessionTime = string.Empty,
                            MarkedAbsentCount = x.Count(a => a.IsMarkedAbsent.GetValueOrDefault()),
                            TotalCount = x.Count(),
                            AttendedCount = x.Count(a => a.HasAttended),
                            AbsentCount = x.Count(a => a.HasAttended == false && a.AbsentReason != null),
                            SignoutCount = x.Count(a => a.ActualEnd != null)
                        }).ToList();
                case VacProgramTypeId:
                    // Each Spt is a single session here. SessionTime shows the first row's booked
                    // range as 12-hour times in the current culture, e.g. a 3:00 PM to 6:00 PM
                    // booking gives "3:00 PM - 6:00 PM".
                    return attendanceList
                        .Where(x => x.SptId == programId)
                        .GroupBy(x => new { x.SptId, x.SptName })
                        .Select(x => new SummaryModel()
                        {
                            SessionId = x.Key.SptId,
                            SessionName = x.Key.SptName,
                            SessionTime = x.Select(a => a.BookedStart.ToString("h:mm tt") + " - " + a.BookedEnd.ToString("h:mm tt")).FirstOrDefault(),
                            MarkedAbsentCount = x.Count(a => a.IsMarkedAbsent.GetValueOrDefault()),
                            TotalCount = x.Count(),
                            AttendedCount = x.Count(a => a.HasAttended),
                            AbsentCount = x.Count(a => a.HasAttended == false && a.AbsentReason != null),
                            SignoutCount = x.Count(a => a.ActualEnd != null)
                        }).ToList();
                default:
                    return new List<SummaryModel>();
            }
        }
    }
}
