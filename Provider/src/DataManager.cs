/*
 * Keeps one site's attendance rows for a chosen date in a single shared instance, and builds
 * program, session and child lists from those rows for roll-call actions. LoadList refills RawList
 * when the dirty flags, the date, the site or an empty list call for it. It reads local data when
 * the date is the site's current date and downloads the rows otherwise, then runs AppendChild. The
 * getters that take a date await LoadList first, narrow RawList by school, classroom and driver
 * permission, and then by roll-call status for the action. The static dirty flags are shared state
 * that any caller can set to force a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
	public class DataManager
	{
		/// <summary>
		/// Created eagerly, and the constructor is private, so Instance is the only object of this
		/// type.
		/// </summary>
		private static DataManager manager = new DataManager();

		/// <summary>
		/// LoadList compares this to the full selectedDate, time included, so the same day with
		/// another time of day still causes a reload.
		/// </summary>
		private DateTime RawListDate { get; set; }

		private DataManager() { }

		public static DataManager Instance => manager;

		/// <summary>
		/// Starts true so the first LoadList always loads rows; LoadList clears it after each
		/// reload.
		/// </summary>
		public static bool IsAttendanceDirty{ get; set; } = true;

		public static bool IsChildDirty{ get; set; } = true;

		public IList<AttendanceModel> RawList{get;set;}

		public int SaveOrUpdate<T>(T data)
		{
			return App.DB.SaveOrUpdate(data);
		}

		/// <summary>
		/// A null RawList meets a reload condition in LoadList, so the next call fetches again.
		/// </summary>
		public void ClearRawList()
		{
			RawList = null;
		}

		public async Task LoadList(DateTime selectedDate)
		{
			// Any one condition reloads the rows. An empty list always reloads, so a failed fetch
			// is retried on the next call. Any row whose SiteId differs from
			// Settings.CurrentSiteId also reloads, which covers a change of site.
			if (IsAttendanceDirty ||
				selectedDate != RawListDate || 
				RawList == null ||
				RawList.Count == 0 ||
				(RawList != null && RawList.Where(x => x.SiteId != Settings.CurrentSiteId).Count() > 0))
			{
				// Only the date part is compared here. Rows for the site's current date come from
				// AttendanceBLL; any other date goes through DataDownload.
				if (DateTimeCenter.GetSiteDate(Settings.CurrentSiteId) == selectedDate.Date)
				{
					var attendanceBLL = new AttendanceBLL();
					RawList = attendanceBLL.Get(Settings.CurrentSiteId, selectedDate, true)
									  .OrderBy(x => x.BookedStart)
									  .ToList();
					IsChildDirty = true;
				}
				else
				{
					// The remote fetch takes the date as a yyyy-MM-dd string, for example
					// 2024-03-05 for that day.
					var attendanceResult = await DataDownload.Instance.FetchAttendance(Settings.CurrentSiteId, selectedDate.ToString("yyyy-MM-dd"));
					if (attendanceResult.IsSuccess)
					{
						// Inactive records are dropped before conversion, and each row is tagged
						// with the current site id.
						RawList = attendanceResult.Data.Where(x => x.IsActive).ToList()
									  .Select(x => x.GetAttendanceModel(Settings.CurrentSiteId))
									  .OrderBy(x => x.BookedStart)
									  .ToList();
						IsChildDirty = true;
					}
					else
					{
						ToastUtil.ShowError(attendanceResult.ErrorMessage);
						// On failure the list is left empty rather than null, so the code after
						// this still works. The empty list makes the next call reload.
						RawList = new List<AttendanceModel>();
					}
				}
				RawListDate = selectedDate;
				IsAttendanceDirty = false;
			}
			// Set after every successful reload, so children are attached once per fresh list. It
			// can also be set from outside to force this step alone.
			if (IsChildDirty)
			{
				RawList.AppendChild();
				IsChildDirty = false;
			}
		}

		/// <summary>
		/// For sign-out actions, only rows in one of the six signed-in or released states are kept,
		/// and the out value becomes SingInDone. Every other action keeps all rows and reports
		/// NoShow. The result is a deferred query, so it runs again each time it is enumerated.
		/// </summary>
		public IEnumerable<AttendanceModel> GetRollCallStatusByAction(IList<AttendanceModel> attendanceList, string action, out int rollCallStatus)
		{
			rollCallStatus = RollCallStatus.NoShow;
			IEnumerable<AttendanceModel> newAttendanceList = attendanceList;
			if (ActionNameType.IsActionSignOut(action))
			{
				int[] validRollCallStatus = new int[] { RollCallStatus.SingingIn, RollCallStatus.SingedIn, RollCallStatus.ChildRelease, RollCallStatus.SecurityCodeReleased, RollCallStatus.DeleveryAuthorized, RollCallStatus.DeliderAuthorizeCodeReleased };
				newAttendanceList = attendanceList.Where(x => validRollCallStatus.Contains(x.RollCallStatus(action)));
				rollCallStatus = RollCallStatus.SingInDone;

			}
			newAttendanceList = newAttendanceList.Where(x => x.IsActive);
			return newAttendanceList;
		}

		public async Task<IList<ProgramModel>> GetProgramList(DateTime selectedDate, string action, FilterModel localFilter = null)
		{
			await LoadList(selectedDate);
			// Without a school id GetAttendances returns RawList itself, not a copy.
			IList<AttendanceModel> newAttendanceList = GetAttendances(action);
			if (localFilter == null)
			{
				newAttendanceList = newAttendanceList.Filter();
			}
			else 
			{ 
				newAttendanceList = newAttendanceList.Filter(localFilter);  
			}
			int rollCallStatus;
			var newList = GetRollCallStatusByAction(newAttendanceList, action, out rollCallStatus);
			var programList = GetProgramList(newList, action, rollCallStatus);
			// The other GetProgramList returns null only for a null list; an empty list is used
			// instead so the loop below is safe.
			if (programList == null)
			{
				programList = new List<ProgramModel>();
			}
			foreach (var program in programList)
			{
				// Each program is given its sessions from the same filtered rows and status used
				// to build the program list.
				program.Sessions = GetSessionByProgram(newList, program, action, rollCallStatus);
			}
			return programList;
		}

		/// <summary>
		/// Holiday and Camp share one session builder. An unknown TypeId gets an empty session list
		/// rather than an error.
		/// </summary>
		private IList<ProgramModel> GetSessionByProgram(IEnumerable<AttendanceModel> attendanceList, ProgramModel program, string action, int rollCallStatus)
		{
			var programBll = new ProgramBLL();
			switch (program.TypeId)
			{
				case (int)ProgramTypeEnum.Regular:
					return programBll.GetRegularSessions(program, attendanceList, action, rollCallStatus);
				case (int)ProgramTypeEnum.Holiday:
				case (int)ProgramTypeEnum.Camp:
					return programBll.GetOtherSessions(program, attendanceList, action, rollCallStatus);
				case (int)ProgramTypeEnum.Class:
					return programBll.GetClassSessions(program, attendanceList, action, rollCallStatus);
				default:
					return new List<ProgramModel>();
			}
		}

		public IList<ProgramModel> GetProgramList(IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
		{
			if (attendanceList == null)
			{
				return null;
			}
			var programBll = new ProgramBLL();
			var regularProgramList = programBll.GetRegularPrograms(attendanceList, action, rollCallStatus);
			var otherProgramList = programBll.GetOtherPrograms(attendanceList, action, rollCallStatus);
			// Union removes duplicates using ProgramModel equality, and the merged list is sorted
			// by Name.
			return regularProgramList.Union(otherProgramList).OrderBy(x => x.Name).ToList();

		}

		/// <summary>
		/// Picks an overload from the arguments. With no school, all rows are used. With a school
		/// but no classrooms, only the school filter applies. With allClassroom, the classroom is
		/// ignored. Otherwise the classroom must match exactly.
		/// </summary>
		public async Task<IList<ChildModel>> GetChildByRequirement(ProgramModel program, DateTime selectedDate, string actionName, int? schoolId, bool hasClassroom, bool allClassroom, string classroom)
		{
			if (!schoolId.HasValue)
			{
				return await Instance.GetChildList(program, selectedDate, actionName);
			}
			if (!hasClassroom)
			{
				return await Instance.GetChildList(program, selectedDate, actionName, schoolId);
			}
			if (allClassroom)
			{
				return await Instance.GetChildList(program, selectedDate, actionName, schoolId.Value, null, allClassroom);
			}
			return await Instance.GetChildList(program, selectedDate, actionName, schoolId.Value, classroom);
		}

		public async Task<IList<ChildModel>> GetChildList(ProgramModel programModel, DateTime selectedDate, string action, int? schoolId = null, FilterModel localFilter = null)
		{
			await LoadList(selectedDate);
			IList<AttendanceModel> newAttendanceList = GetAttendances(action, schoolId);
			if (localFilter == null)
			{
				return GetChildList(programModel, newAttendanceList, action).Filter();
			}
			return GetChildList(programModel, newAttendanceList, action).Filter(localFilter);
		}

		public async Task<IList<ChildModel>> GetChildList(ProgramModel programModel, DateTime selectedDate, string action, int schoolId, string classroom, bool allClassroom = false, FilterModel localFilter = null)
		{
			await LoadList(selectedDate);
			IList<AttendanceModel> newAttendanceList = GetAttendances(action, schoolId, classroom, allClassroom);
			if (localFilter == null)
			{
				return GetChildList(programModel, newAttendanceList, action).Filter();
			}
			return GetChildList(programModel, newAttendanceList, action).Filter(localFilter);
		}

		public async Task<IList<ChildModel>> GetChildList(DateTime selectedDate)
		{
			await LoadList(selectedDate);
			// An empty action with no school returns all of RawList, so every child loaded for the
			// date is listed.
			var newAttendanceList = GetAttendances("");
			try
			{
				// Rows are grouped per child through ChildGroupKey<ChildModel> keys. The child of each group
				// gets that group's rows as its AttendanceList, which overwrites any earlier list
				// on the same instance.
				var childList = newAttendanceList.GroupBy(x => new ChildGroupKey<ChildModel>(x.Child))
								  .Select(g =>
								  {
									  g.Key.Child.AttendanceList = g.Select(x => x).ToList();
									  return g.Key.Child;
								  }).OrderBy(x => x.DisplayName).ToList();
				// The medical and unauthorized flags are set only when at least one child exists.
				if (childList.Count() > 0)
				{
					var childBLL = new ChildBLL();
					childBLL.SetHasMedical(childList, true);
					childBLL.SetHasUnauthorized(childList, Settings.CurrentSiteId, true);
				}
				return childList;
			}
			catch (Exception ex)
			{
				// Errors are logged and turn into a null result, which callers must handle.
				AppLogger.Instance.AddLog(AppLogLevel.Error,"DataManager","GetChildList",ex.Message,ex.StackTrace);
				return null;
			}
		}

		private IList<ChildModel> GetChildList(ProgramModel programModel, IEnumerable<AttendanceModel> attendanceList, string action)
		{
			if (attendanceList == null)
			{
				return null;
			}

			//拿現場要簽到或簽退的
			if (ActionNameType.IsActionSignIn(action))
			{
				// Sign-in lists only children not yet seen, meaning status NoShow for this action.
				attendanceList = attendanceList.Where(x => x.RollCallStatus(action) == RollCallStatus.NoShow);
			}
			else if (ActionNameType.IsActionSignOut(action))
			{
				attendanceList = attendanceList.Where(x => x.RollCallStatus(action) == RollCallStatus.SingingIn || x.RollCallStatus(action) == RollCallStatus.SingedIn);
			}
			else if (ActionNameType.IsActionSignInDone(action))
			{
				// This relies on the numeric order of the status codes: any value above NoShow
				// counts as signed in.
				attendanceList = attendanceList.Where(x => x.RollCallStatus(action) > RollCallStatus.NoShow);
			}
			else if (ActionNameType.IsActionSignOutDone(action))
			{
				//拿現場簽退完畢
				int[] validRollCallStatus = new int[] { RollCallStatus.ChildRelease, RollCallStatus.SecurityCodeReleased, RollCallStatus.DeliderAuthorizeCodeReleased, RollCallStatus.DeleveryAuthorized };
				attendanceList = attendanceList.Where(x => validRollCallStatus.Contains(x.RollCallStatus(action)));
			}

			// The all-programs id skips program filtering. Regular programs match on
			// ProgramCategoryId, while Holiday, Camp and Class match on SptId. Session names are
			// compared with SptName for Regular and Class, and with SessionName for Holiday and
			// Camp.
			if (programModel.Id != ProgramModel.ALLPROGRAMS_ID)
			{

				switch (programModel.TypeId)
				{
					case (int)ProgramTypeEnum.Regular:
						if (programModel is SessionModel)
						{
							var sessionModel = programModel as SessionModel;

							attendanceList = attendanceList.Where(x => x.ProgramCategoryId == programModel.Id && x.SptName.Equals(sessionModel.SessionName));
						}
						else if (programModel != null)
						{
							attendanceList = attendanceList.Where(x => x.ProgramCategoryId == programModel.Id);
						}
						break;
					case (int)ProgramTypeEnum.Holiday:
					case (int)ProgramTypeEnum.Camp:
						if (programModel is SessionModel)
						{
							var sessionModel = programModel as SessionModel;

							attendanceList = attendanceList.Where(x => x.SptId == programModel.Id && x.SessionName.Equals(sessionModel.SessionName));
						}
						else if (programModel != null)
						{
							attendanceList = attendanceList.Where(x => x.SptId == programModel.Id);
						}
						break;
					case (int)ProgramTypeEnum.Class:
						if (programModel is SessionModel)
						{
							var sessionModel = programModel as SessionModel;

							attendanceList = attendanceList.Where(x => x.SptId == programModel.Id && x.SptName.Equals(sessionModel.SessionName));
						}
						else if (programModel != null)
						{
							attendanceList = attendanceList.Where(x => x.SptId == programModel.Id);
						}
						break;
					default:
						break;
				}
			}
			// The Where clauses above are deferred, so they run inside this try. Any exception
			// they raise is logged and returns null.
			try
			{
				return attendanceList.GroupBy(x => new ChildGroupKey<ChildModel>(x.Child))
					  .Select(g =>
					  {
						  g.Key.Child.AttendanceList = g.Select(x => x).ToList();
						  return g.Key.Child;
					  }).OrderBy(x => x.DisplayName).ToList();
			}
			catch (Exception ex)
			{
				AppLogger.Instance.AddLog(AppLogLevel.Error,"DataManager","GetChildList",ex.Message,ex.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Expects LoadList to have filled RawList. With a school id, pickup actions keep only rows
		/// where AllowDriverPickup is true, and delivery actions only rows where AllowDriverDropOff
		/// is true. A null flag counts as false, so a row with AllowDriverPickup null is left out
		/// of a pickup list.
		/// </summary>
		public IList<AttendanceModel> GetAttendances(string action = "", int? schoolId = null)
		{
			if (!schoolId.HasValue)
			{
				return RawList;
			}
			IList<AttendanceModel> list;
			var takenFrom = new RollCallBLL().GetActionTakenFrom(action);
			switch (takenFrom)
			{
				case RollCallBLL.ActionTakenFrom.Pickup:
					list = RawList.Where(x =>
					{
						return x.Child.SchoolId == schoolId && (x.AllowDriverPickup.HasValue ? x.AllowDriverPickup.Value : false);
					}).ToList();
					break;
				case RollCallBLL.ActionTakenFrom.Delivery:
					list = RawList.Where(x =>
					{
						return x.Child.SchoolId == schoolId && (x.AllowDriverDropOff.HasValue ? x.AllowDriverDropOff.Value : false);
					}).ToList();
					break;
				default:
					list = RawList.Where(x => x.Child.SchoolId == schoolId).ToList();
					break;

			}
			return list;
		}

		public IList<AttendanceModel> GetAttendances(string action, int schoolId, string classroomName = null, bool allClassroom = false)
		{
			// A null or empty classroomName means children with no classroom are wanted. For
			// example, "" matches a child whose Classroom is null or "", while "3A" matches only
			// "3A" exactly.
			bool IsUnknown = string.IsNullOrEmpty(classroomName);
			IList<AttendanceModel> list;
			var takenFrom = new RollCallBLL().GetActionTakenFrom(action);
			switch (takenFrom)
			{
				case RollCallBLL.ActionTakenFrom.Pickup:
					list = RawList.Where(x =>
					{
						// allClassroom accepts any classroom, but the school and driver-permission
						// checks still apply.
						if ((x.Child.SchoolId == schoolId && x.AllowDriverPickup.HasValue && x.AllowDriverPickup.Value) &&
							(allClassroom || ((!IsUnknown && classroomName.Equals(x.Child.Classroom)) || (IsUnknown && string.IsNullOrEmpty(x.Child.Classroom)))))
						{
							return true;
						}
						return false;
					}).ToList();
					break;
				case RollCallBLL.ActionTakenFrom.Delivery:
					list = RawList.Where(x =>
					{
						if ((x.Child.SchoolId == schoolId && x.AllowDriverDropOff.HasValue && x.AllowDriverDropOff.Value) &&
							(allClassroom || ((!IsUnknown && classroomName.Equals(x.Child.Classroom)) || (IsUnknown && string.IsNullOrEmpty(x.Child.Classroom)))))
						{
							return true;
						}
						return false;
					}).ToList();
					break;
				default:
					list = RawList.Where(x =>
					{
						if (x.Child.SchoolId == schoolId &&
							(allClassroom || ((!IsUnknown && classroomName.Equals(x.Child.Classroom)) || (IsUnknown && string.IsNullOrEmpty(x.Child.Classroom)))))
						{
							return true;
						}
						return false;
					}).ToList();
					break;

			}
			return list;
		}
	}
}
