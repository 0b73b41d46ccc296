/*
 * Roll-call business logic for one child's attendance records. It maps tile action names to the
 * leg of the day (on site, pickup, drop-off) and to display statuses, and builds the time and
 * reason text shown on tiles. Public sign-in, sign-out, absent and undo calls are dispatched by
 * action name to site or driver handlers, which unpack untyped positional parameter arrays. Each
 * handler returns failure at once when DataManager.Instance.RawList is null or empty. Otherwise it
 * works on the child's AttendanceList, which for Regular and Holiday site actions is widened to
 * every matching raw record when it holds a single record. For each record it then writes the
 * attendance row through App.DB.UpdateAttendance and logs an entry through App.DB.SaveRollCall.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Provider
{
	/// <summary>
	/// Works on shared state: DataManager.Instance.RawList as the pool of attendance records,
	/// App.DB for writes, App.CurrentUser for the keyed-by and roll-call-by names, and
	/// DataManager.IsAttendanceDirty after temperature writes. Records are changed in place, so the
	/// caller's ChildModel sees every change even when a later save fails.
	/// </summary>
	public class RollCallBLL : BaseBLL
	{
		/// <summary>
		/// Which leg of the day an action name belongs to; None is what GetActionTakenFrom gives
		/// for any name it does not recognise.
		/// </summary>
		public enum ActionTakenFrom
		{
			OnSite, Pickup, Delivery, None
		}

		/// <summary>
		/// Simplified status for display. GetStatus folds the batch and In_ variants of
		/// RollCallStatusEnum into these and never returns None; None comes only from
		/// GetStatusFromActionName.
		/// </summary>
		public enum Status
		{
			Unaccounted, Absent, SignedIn, SignedOut, None
		}

		/// <summary>
		/// Roll-call action ids (RollCallTransaction.ActionId), as ActionTypeEnum numbers them.
		/// The parent sign-in/out actions after a driver leg are not written here and have ids of
		/// their own.
		/// </summary>
		public enum ActionType
		{
			/// <summary>
			/// The first three reuse ActionTypeEnum values, so they equal the ids the absent
			/// handlers in this class actually save through ActionTypeEnum.
			/// </summary>
			OnSite_Absent = (int)ActionTypeEnum.Absent,
			Pickup_Absent = (int)ActionTypeEnum.PickupAbsent,
			Delivery_Absent = (int)ActionTypeEnum.DeliveryAbsent,
			/// <summary>
			/// The remaining ids are fixed numbers; no method in this class saves any of them, as
			/// every SaveRollCall call here passes an ActionTypeEnum value.
			/// </summary>
			OnSite_ParentOverride_Absent = 33,
			Pickup_ParentOverride_Absent = 34,
			Delivery_ParentOverride_Absent = 35,
			Pickup_ParentSignedOut = 36,
			Pickup_ParentOverride_ParentSignedOut = 37,
			Pickup_DriverMarkedAbsent_ParentSignedOut = 38,
			OnSite_NoPickUp_ParentSignedOut = 39,
			OnSite_NoPickUp_ParentOverride_ParentSignedOut = 40,
			OnSite_NoDelivery_ParentSignedIn = 41,
			OnSite_NoDelivery_ParentOverride_ParentSignedIn = 42,
			Delivery_DriverMarkedAbsent_ParentSignedIn = 43
		}

		/// <summary>
		/// Gets the action taken from.
		/// </summary>
		/// <returns>The action taken from.</returns>
		/// <param name="actionName">Action name.</param>
		public ActionTakenFrom GetActionTakenFrom(string actionName)
		{
			// Matching is exact and case-sensitive. An action and its "Done" form map to the same
			// leg, so a tile resolves the same way before and after the action is taken.
			switch (actionName)
			{
				case "Sign In":
				case "Sign In Done":
				case "Sign Out":
				case "Sign Out Done":
					return ActionTakenFrom.OnSite;
				case "Pickup Sign In":
				case "Pickup Sign In Done":
				case "Pickup Sign Out":
				case "Pickup Sign Out Done":
					return ActionTakenFrom.Pickup;
				case "Drop Off Sign In":
				case "Drop Off Sign In Done":
				case "Drop Off Sign Out":
				case "Drop Off Sign Out Done":
					return ActionTakenFrom.Delivery;
				default:
					return ActionTakenFrom.None;

			}
		}

		/// <summary>
		/// Gets the status from action name.
		/// </summary>
		/// <returns>The status from action name.</returns>
		/// <param name="actionName">Action name.</param>
		public Status GetStatusFromActionName(string actionName)
		{
			// Only the two plain on-site names map to a status; pickup, drop-off and every "Done"
			// name give None.
			switch (actionName)
			{
				case "Sign In":
					return Status.SignedIn;
				case "Sign Out":
					return Status.SignedOut;
				default:
					return Status.None;
			}
		}

		/// <summary>
		/// Gets the status from the attendance model.
		/// </summary>
		/// <returns>The status.</returns>
		/// <param name="rollCallStatus">Roll call status.</param>
		public Status GetStatus(int? rollCallStatus)
		{
			// A null status means no roll-call state has been stored yet, shown as Unaccounted.
			if (rollCallStatus == null)
				return Status.Unaccounted;

			// Batch and In_ variants collapse into their base status, so SignedInBatch gives
			// SignedIn and In_SignedOutBatch gives SignedOut. Numbers outside the listed cases
			// fall back to Unaccounted rather than throwing.
			switch (rollCallStatus.Value)
			{
				case (int)RollCallStatusEnum.Unaccouted:
					return Status.Unaccounted;
				case (int)RollCallStatusEnum.SignedIn:
				case (int)RollCallStatusEnum.SignedInBatch:
					return Status.SignedIn;
				case (int)RollCallStatusEnum.Absent:
				case (int)RollCallStatusEnum.AbsentBatch:
					return Status.Absent;
				case (int)RollCallStatusEnum.In_SignedOut:
				case (int)RollCallStatusEnum.SignedOut:
				case (int)RollCallStatusEnum.In_SignedOutBatch:
				case (int)RollCallStatusEnum.SignedOutBatch:
					return Status.SignedOut;
				default:
					return Status.Unaccounted;
			}
		}

		/// <summary>
		/// Signs in.
		/// </summary>
		/// <returns>true if success, false otherwise.</returns>
		public async Task<bool> SignIn(string actionName, params object[] parameters)
		{
			// parameters are positional: typeId, methodId, child, and for on-site also a
			// SignatureModel. A missing element throws IndexOutOfRangeException and a wrongly
			// typed one throws InvalidCastException on unboxing, instead of returning false. Only
			// an unknown action name returns false.
			switch (actionName)
			{
				case "Sign In":
					return await SiteSignIn(actionName,
                                            (int)parameters[0], 
                                            (int)parameters[1], 
                                            (ChildModel)parameters[2],
                                            (SignatureModel)parameters[3]);
                // Both driver legs share one handler, which tells pickup from drop-off by
                // actionName; a fourth element, if passed, is not read.
                case "Pickup Sign In":
                case "Drop Off Sign In":
					return await DriverSignIn(actionName,
											 (int)parameters[0],
											 (int)parameters[1],
                                             (ChildModel)parameters[2]);
				default:
					return false;
			}
		}

		/// <summary>
		/// Signs out
		/// </summary>
		/// <returns>true if success, false otherwise.</returns>
		public async Task<bool> SignOut(string actionName, params object[] parameters)
		{
			switch (actionName)
			{
				case "Sign Out":
					// Same positional layout as SignIn: typeId, methodId, child, then the
					// signature for on-site.
					return await SiteSignOut(actionName, (int)parameters[0], (int)parameters[1], (ChildModel)parameters[2], (SignatureModel)parameters[3]);
                case "Pickup Sign Out":
                case "Drop Off Sign Out":
					return await DriverSignOut(actionName,
											  (int)parameters[0],
											  (int)parameters[1],
											  (ChildModel)parameters[2]);
				default:
					return false;
			}
		}

		/// <summary>
		/// Signs the in absent.
		/// </summary>
		/// <returns>The in absent.</returns>
		/// <param name="actionName">Action name.</param>
		public async Task<bool> SignInAbsent(string actionName, params object[] parameters)
		{
			// Absent takes typeId, child and the reason text, with no method or signature.
			// Absences are recorded under the plain sign-in names, not the "Done" names.
			switch (actionName)
			{
				case "Sign In":
					return await SiteSignInAbsent(actionName,
                                                 (int)parameters[0],
                                                 (ChildModel)parameters[1],
                                                 (string)parameters[2]);
				case "Pickup Sign In":
				case "Drop Off Sign In":
					return await DriverSignInAbsent(actionName,
													 (int)parameters[0],
                                                     (ChildModel)parameters[1],
													(string)parameters[2]);
				default:
					return false;
			}
		}

		/// <summary>
		/// Sets site sign in temperature on the selected attendance
		/// </summary>
		/// <returns>The site sign in temperature.</returns>
		/// <param name="temperature">Body temperature.</param>
		/// <param name="methodId">Sign in type</param>
		public bool SiteSignInTemperature(ChildModel selectedChild, decimal temperature, int methodId = 0)
		{
			// RawList is checked only for being present and non-empty. The records written are the
			// child's own AttendanceList, with no widening by program type.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			// Every record of the child gets the same temperature. The first failed write returns
			// false, and records before it stay written.
			foreach(AttendanceModel attendance in selectedChild.AttendanceList)
			{
                attendance.SignInTemperature = temperature;

				if (!App.DB.UpdateAttendanceTemperature(attendance))
					return false;

				// Set after each successful row write and before the optional roll-call save, so
				// it stays set even if that save then fails.
				DataManager.IsAttendanceDirty = true;

				// Only the signature method also logs a SignatureInTemperature entry. .Result
				// blocks until the async save finishes, and a returned count of zero or less
				// counts as failure.
				if (methodId == (int)SignInOutMethodEnum.Signature && App.DB.SaveRollCall(string.Empty, (int)ActionTypeEnum.SignatureInTemperature, attendance, null).Result <= 0)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Undo sign in for the selected seession
		/// </summary>
		/// <param name="actionName">Action name.</param>
		public async Task<CommonResult<bool>> UndoSignIn(string actionName, params object[] parameters)
		{
			// Expects typeId then child. Unknown names return null, not a failed CommonResult, so
			// callers must test for null before reading IsSuccess.
			switch (actionName)
			{
				case "Sign In Done":
					return await SiteUndoSignIn(actionName, (int)parameters[0], (ChildModel)parameters[1]);
				case "Pickup Sign In Done":
				case "Drop Off Sign In Done":
					return await DriverUndoSignIn(actionName, (int)parameters[0], (ChildModel)parameters[1]);
				default:
					return null;
			}
		}

		/// <summary>
		/// Undo the sign out for this session.
		/// </summary>
		/// <param name="actionName">Action name.</param>
		public async Task<CommonResult<bool>> UndoSignOut(string actionName, params object[] parameters)
		{
			// Same layout as UndoSignIn: typeId then child, with null returned for an unknown
			// name.
			switch (actionName)
			{
				case "Sign Out Done":
					return await SiteUndoSignOut(actionName, (int)parameters[0], (ChildModel)parameters[1]);
				case "Pickup Sign Out Done":
				case "Drop Off Sign Out Done":
					return await DriverUndoSignOut(actionName, (int)parameters[0], (ChildModel)parameters[1]);
				default:
					return null;
			}
		}

		/// <summary>
		/// Signs the child into a session in the current site.
		/// </summary>
		/// <returns>True if it's updated and saved, else false.</returns>
		/// <param name="actionName">Action name.</param>
		/// <param name="typeId">Attendance type.</param>
		/// <param name="methodId">Sign in type.</param>
		private async Task<bool> SiteSignIn(string actionName, int typeId, int methodId, ChildModel selectedChild,
											SignatureModel signatureModel)
		{
			// Changes all chosen records in memory first and saves them afterwards. A failure
			// during the save loop stops it, leaving earlier records written and later ones
			// changed only in memory.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			// A Regular or Holiday child with exactly one listed record is widened to every raw
			// record with the same site, child and program category, so all of the child's
			// sessions in that category at the site are signed in together. With two or more
			// records the list is used as given.
			if ((typeId == (int)ProgramTypeEnum.Regular || typeId == (int)ProgramTypeEnum.Holiday)
				&& attendanceList.Count() == 1)
			{
				AttendanceModel attendance = attendanceList.First();
				attendanceList = rawList.Where(x => x.SiteId == selectedChild.SiteId && x.ChildId == selectedChild.Id && x.ProgramCategoryId == attendance.ProgramCategoryId).ToList();
			}

			// Every record gets the same value from the same methodId and signature, so the single
			// id used in the save loop matches each record.
			int actionTypeId = 0;
			foreach (AttendanceModel attendance in attendanceList)
			{
				// Roll call uses the current user's display name. Signature uses the contact's
				// name, formatted as staff when the contact type is staff, and picks the matching
				// action type. Any other method fails on the first record before anything is
				// changed.
				switch (methodId)
				{
					case (int)SignInOutMethodEnum.RollCall:
						attendance.SignedInBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						actionTypeId = (int)ActionTypeEnum.RollCallIn;
						break;
					case (int)SignInOutMethodEnum.Signature:
						if (signatureModel.ContactTypeId == (int)ContactTypeEnum.Staff)
						{
							attendance.SignedInBy = string.Format(AppResources.labelSignatureStaff, signatureModel.ContactName);
							actionTypeId = (int)ActionTypeEnum.StaffSignIn;
						}
						else
						{
							attendance.SignedInBy = signatureModel.ContactName;
							actionTypeId = (int)ActionTypeEnum.SignatureIn;
						}
						break;
					default:
						return false;
				}
                // Start and keyed-on share one reading of the site clock; for Regular and Holiday
                // the start may be replaced in the next step.
                DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
				attendance.ActualStart = dt;
                attendance.ActualStartKeyedOn = dt;
				attendance.ActualStartKeyedBy = App.CurrentUser.Username;
				attendance.HasAttended = true;
				// Clears a reason left by an earlier absence, since HasAttended and the status are
				// also overwritten here.
				attendance.AbsentReason = null;
				attendance.RollCallStatus = (int)RollCallStatusEnum.SignedIn;
			}

			switch (typeId)
			{
				case (int)ProgramTypeEnum.Regular:
				case (int)ProgramTypeEnum.Holiday:
					// Sessions are walked from the earliest booked start. Until a session whose
					// booked end is still ahead of the site time is found, each gets the current
					// time. That session sets the flag, and every later session gets its booked
					// start. Example: sessions 07:00–09:00 and 15:00–18:00 signed in at 08:10 give
					// 08:10 and 15:00. At 09:30 the first has ended, so both get 09:30.
					attendanceList = attendanceList.OrderBy(x => x.BookedStart).ToList();
					bool foundPreviousOverlappingSession = false;
					foreach (AttendanceModel attendance in attendanceList)
					{
						if (foundPreviousOverlappingSession)
						{
							attendance.ActualStart = attendance.BookedStart;
						}
						else
						{
                            // The clock is read again here, so this value can differ slightly from
                            // the keyed-on time set above.
                            DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
							if (dt < attendance.BookedEnd)
							{
								foundPreviousOverlappingSession = true;
							}
							attendance.ActualStart = dt;
						}
					}
					break;
				// Class and Camp keep the time set in the first loop. Any other type returns false
				// after the records were changed in memory but before any save.
				case (int)ProgramTypeEnum.Class:
				case (int)ProgramTypeEnum.Camp:
					break;
				default:
					return false;
			}

			foreach (AttendanceModel attendance in attendanceList)
			{
                // The attendance row is written only when the record's day equals the site's
                // current date. The roll-call entry is saved either way, and a count of zero or
                // less fails the call.
                DateTime dt = DateTimeCenter.GetSiteDate(attendance.SiteId);
				if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
					return false;

				if ((await App.DB.SaveRollCall(actionName, actionTypeId, attendance, signatureModel)) <= 0)
					return false;
			}
			return true;
		}

        /// <summary>
        /// Signs out the child at the current site.
        /// </summary>
        /// <returns>True if it's updated and saved, else false.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="typeId">Attendance type id.</param>
        private async Task<bool> SiteSignOut(string actionName, int typeId, int methodId, ChildModel selectedChild,
											SignatureModel signatureModel)
        {
			// Same shape as SiteSignIn: the same widening, in-memory changes first, then a save
			// loop that stops at the first failure.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			if ((typeId == (int)ProgramTypeEnum.Regular || typeId == (int)ProgramTypeEnum.Holiday) 
				&& attendanceList.Count() == 1)
			{
				AttendanceModel attendance = attendanceList.First();
				attendanceList = rawList.Where(x => x.SiteId == selectedChild.SiteId && x.ChildId == selectedChild.Id && x.ProgramCategoryId == attendance.ProgramCategoryId).ToList();
			}

			// As in sign-in, one methodId and signature give the same action id for every record.
			int actionTypeId = 0;
			foreach (AttendanceModel attendance in attendanceList)
			{
				// Roll call writes the current user's display name to SignedBy, and signature
				// writes the contact's name, formatted as staff for staff contacts. Any other
				// method fails before anything is changed.
				switch (methodId)
				{
					case (int)SignInOutMethodEnum.RollCall:
						attendance.SignedBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						actionTypeId = (int)ActionTypeEnum.RollCallOut;
						break;
					case (int)SignInOutMethodEnum.Signature:
						if (signatureModel.ContactTypeId == (int)ContactTypeEnum.Staff)
						{
							attendance.SignedBy = string.Format(AppResources.labelSignatureStaff, signatureModel.ContactName);
							actionTypeId = (int)ActionTypeEnum.StaffSignOut;
						}
						else
						{
							attendance.SignedBy = signatureModel.ContactName;
							actionTypeId = (int)ActionTypeEnum.SignatureOut;
						}
						break;
					default:
						return false;
				}
                DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
				attendance.ActualEnd = dt;
				attendance.ActualEndKeyedOn = dt;
				attendance.ActualEndKeyedBy = App.CurrentUser.Username;
				// In_SignedOut marks a site sign-out; GetStatus reads it as SignedOut.
				attendance.RollCallStatus = (int)RollCallStatusEnum.In_SignedOut;
			}

			switch (typeId)
			{
				case (int)ProgramTypeEnum.Regular:
				case (int)ProgramTypeEnum.Holiday:
					// Mirror of sign-in, walked from the latest booked end. Until a session that
					// has already started is found, each gets the current time. That session sets
					// the flag, and every earlier one is closed at its booked end. Example:
					// 07:00–09:00 and 15:00–18:00 signed out at 17:20 give 17:20 and 09:00. At
					// 14:00 the later session has not started, so both get 14:00.
					attendanceList = attendanceList.OrderByDescending(x => x.BookedEnd).ToList();
					bool foundPreviousOverlappingSession = false;
					foreach (AttendanceModel attendance in attendanceList)
					{
						if (foundPreviousOverlappingSession)
						{
							attendance.ActualEnd = attendance.BookedEnd;
						}
						else
						{
                            DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
							if (dt > attendance.BookedStart)
							{
								foundPreviousOverlappingSession = true;
							}
							attendance.ActualEnd = dt;
						}
					}
					break;
				// Class and Camp keep the end set in the first loop. Any other type fails after
				// the in-memory changes and before any save.
				case (int)ProgramTypeEnum.Class:
				case (int)ProgramTypeEnum.Camp:
					break;
				default:
					return false;
			}

			foreach (AttendanceModel attendance in attendanceList)
			{
                // Same date gate as sign-in: the row is written only on the record's own day,
                // while the roll-call entry is always saved.
                DateTime dt = DateTimeCenter.GetSiteDate(attendance.SiteId);
                if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
					return false;

				if ((await App.DB.SaveRollCall(actionName, actionTypeId, attendance, signatureModel)) <= 0)
					return false;
			}
			return true;
        }

        /// <summary>
        /// Signs the child into 
        /// </summary>
        /// <returns>The site sign in absent.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="typeId">Type: Session type.</param>
        /// <param name="absentReason">Absent reason.</param>
        private async Task<bool> SiteSignInAbsent(string actionName, int typeId, ChildModel selectedChild, string absentReason)
        {
			// Marks the child absent on site for every chosen record, reusing the same widening
			// rule as sign-in for Regular and Holiday.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			if ((typeId == (int)ProgramTypeEnum.Regular || typeId == (int)ProgramTypeEnum.Holiday) 
				&& attendanceList.Count() == 1)
			{
				AttendanceModel attendance = attendanceList.First();
				attendanceList = rawList.Where(x => x.SiteId == selectedChild.SiteId && x.ChildId == selectedChild.Id && x.ProgramCategoryId == attendance.ProgramCategoryId).ToList();
			}

			// Start fields are wiped so that an earlier sign-in is replaced by the absence.
			// Sign-out fields (ActualEnd, SignedBy) are not touched.
			foreach (AttendanceModel attendance in attendanceList)
			{
				attendance.HasAttended = false;
				attendance.AbsentReason = absentReason;
				attendance.ActualStart = null;
                attendance.ActualStartKeyedOn = null;
				attendance.ActualStartKeyedBy = null;
				attendance.SignedInBy = null;
				attendance.RollCallStatus = (int)RollCallStatusEnum.Absent;
                // Update and save happen per record inside this one loop. After a failure, later
                // records keep their old values in memory as well.
                DateTime dt = DateTimeCenter.GetSiteDate(attendance.SiteId);
                if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
                    return false;
				
				// Logged under ActionTypeEnum.Absent, the same value ActionType.OnSite_Absent
				// holds.
				if ((await App.DB.SaveRollCall(actionName, (int)ActionTypeEnum.Absent, attendance, 
										  	  null)) <= 0)
					return false;
			}

			return true;
        }

        /// <summary>
        /// Undoes the sign in.
        /// </summary>
        /// <returns>Returns CommonResult object to the UI handlers to render the response & outcome of the operation.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        /// <param name="typeId">Attendance type id</param>
        private async Task<CommonResult<bool>> SiteUndoSignIn(string actionName, int typeId, ChildModel selectedChild)
        {
			// The result starts as a failure with an empty message. Each early return sets a
			// resource message that tells the UI why it failed.
			CommonResult<bool> result = new CommonResult<bool>();
			result.ErrorMessage = string.Empty; result.IsSuccess = false;

			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
			{
				result.ErrorMessage = AppResources.rollcallNoAttendance;
				result.IsSuccess = false; 
				return result;
			}

			// overlapping checks
			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			// Same widening rule as sign-in, applied when the list holds a single record.
			if ((typeId == (int)ProgramTypeEnum.Regular || typeId == (int)ProgramTypeEnum.Holiday) && attendanceList.Count() == 1)
			{
				AttendanceModel attendance = attendanceList.First();
				attendanceList = rawList.Where(x => x.SiteId == selectedChild.SiteId && x.ChildId == selectedChild.Id && x.ProgramCategoryId == attendance.ProgramCategoryId).ToList();
			}

			bool hasUpdatedSuccessfully = false;

			// UNDO
			foreach (AttendanceModel attendance in attendanceList)
			{
				// Statuses above 4 are the range that undo sign-out accepts, so a sign-out must be
				// undone before the sign-in can be. A null status compares false here and passes.
				// Records checked before a rejected one are already cleared in memory but not
				// saved.
				if (attendance.RollCallStatus > 4)
				{	// undo not allowed
					result.ErrorMessage = AppResources.rollcallUndoSignOut;
					result.IsSuccess = false;
					return result;
				}

				// Resets every sign-in field and the absence fields, so an undo also clears an
				// absent mark that reached this path.
				attendance.ActualStart = null;
                attendance.ActualStartKeyedOn = null;
                attendance.ActualStartKeyedBy = null;
				attendance.HasAttended = false;
				attendance.AbsentReason = null;
				attendance.SignedInBy = null;
				// Null is the value GetStatus reads as Unaccounted.
				attendance.RollCallStatus = null;
			}

			int actionId = (int)ActionTypeEnum.SignInClear;

			// SAVE for all
			foreach (AttendanceModel attendance in attendanceList)
			{
				// Unlike the sign-in path, the row is written whatever its day.
				hasUpdatedSuccessfully = App.DB.UpdateAttendance(actionName, attendance);

				if (!hasUpdatedSuccessfully)
				{
					result.ErrorMessage = AppResources.rollcallFailUpdate;
					result.IsSuccess = false; 
					return result;
				}

				hasUpdatedSuccessfully = (await App.DB.SaveRollCall(actionName, actionId, attendance, 
													  			   null)) > 0;

				if (!hasUpdatedSuccessfully)
				{
					result.ErrorMessage = AppResources.rollcallFailPersist;
					result.IsSuccess = false; 
					return result;
				}
			}

			// RESULT
			if (hasUpdatedSuccessfully)
			{
				// With an empty list the save loop never runs and the flag stays false, so the
				// result is a failure with an empty message.
				result.IsSuccess = true;
			}
			return result;
        }

        /// <summary>
        /// Undoes the sign out.
        /// </summary>
        /// <returns>Returns CommonResult object to the UI handlers to render the response & outcome of the operation.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        /// <param name="typeId">Attendance type id.</param>
        private async Task<CommonResult<bool>> SiteUndoSignOut(string actionName, int typeId, ChildModel selectedChild)
        {
			// Reverses a site sign-out with the same widening, checking and saving pattern as
			// SiteUndoSignIn.
			CommonResult<bool> result = new CommonResult<bool>();
			result.ErrorMessage = string.Empty; result.IsSuccess = false;

			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
			{
				result.ErrorMessage = AppResources.rollcallNoAttendance;
				result.IsSuccess = false; 
				return result;
			}

			// overlapping checks
			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			// Same single-record widening for Regular and Holiday as the other site handlers.
			if ((typeId == (int)ProgramTypeEnum.Regular || typeId == (int)ProgramTypeEnum.Holiday) 
				&& attendanceList.Count() == 1)
			{
				AttendanceModel attendance = attendanceList.First();
				attendanceList = rawList.Where(x => x.SiteId == selectedChild.SiteId && x.ChildId == selectedChild.Id && x.ProgramCategoryId == attendance.ProgramCategoryId).ToList();
			}

			// UNDO
			foreach (AttendanceModel attendance in attendanceList)
			{
				// A null RollCallStatus counts as 0, so an unaccounted record is rejected too.
				if ((attendance.RollCallStatus ?? 0) < 5)
				{	// undo not allowed
					result.ErrorMessage = AppResources.rollcallInvalid;
					result.IsSuccess = false;
					return result;
				}
				// Only end fields are cleared; start time, HasAttended and SignedInBy stay, so the
				// sign-in remains in place.
				attendance.ActualEnd = null;
                attendance.ActualEndKeyedOn = null;
				attendance.ActualEndKeyedBy = null;
				attendance.SignedBy = null;
				// Undo of a sign-out subtracts 4, so a status of 5 through 8 goes back to 1
				// through 4. The check above rejects anything below 5.
				attendance.RollCallStatus = attendance.RollCallStatus - 4;
			}

			// SAVE for all
			foreach (AttendanceModel attendance in attendanceList)
			{
				// Written whatever the record's day, like the other undo paths.
				if (!App.DB.UpdateAttendance(actionName, attendance))
				{
					result.ErrorMessage = AppResources.rollcallFailUpdate;
					result.IsSuccess = false; 
					return result;
				}

				if ((await App.DB.SaveRollCall(actionName, (int)ActionTypeEnum.SignOutClear, 
												 	  attendance, null)) <= 0)
				{
					result.ErrorMessage = AppResources.rollcallFailPersist;
					result.IsSuccess = false;
					return result;
				}
			}

			// No flag is kept here, so an empty list reports success, unlike SiteUndoSignIn.
			result.IsSuccess = true;
			return result;
        }

        /// <summary>
        /// Signs in the driver.
        /// </summary>
        /// <returns>The driver sign in.</returns>
        /// <param name="actionName">Action name.</param>
        private async Task<bool> DriverSignIn(string actionName, int typeId, int methodId, ChildModel selectedChild)
        {
			// Driver legs use the child's AttendanceList as given, with no widening by program
			// type.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
        
			int actionTypeId = -1;
			// set target actionTypeId
			foreach (AttendanceModel attendance in attendanceList)
			{
                DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
				// Only roll call is accepted for driver legs. Any other method fails on the first
				// record, before any field is changed.
				if (methodId == (int)SignInOutMethodEnum.RollCall)
				{
					// Pickup also sets HasPickedUp. Both legs clear the no-pickup or no-delivery
					// reason left by an earlier absence.
					if ("Pickup Sign In".Equals(actionName))
					{
						attendance.HasPickedUp = true;
						attendance.PickupSignInBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						attendance.PickupSignInOn = dt;
						attendance.NoPickUpReason = null;
						attendance.PickupStatus = (int)RollCallStatusEnum.SignedIn;
						actionTypeId = (int)ActionTypeEnum.PickupIn;
					}
					else if ("Drop Off Sign In".Equals(actionName))
					{
						attendance.DeliverySignInBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						attendance.DeliverySignInOn = dt;
						attendance.NoDeliveryReason = null;
						attendance.DeliveryStatus = (int)RollCallStatusEnum.SignedIn;
						actionTypeId = (int)ActionTypeEnum.DeliveryIn;
					}
				}
				else
				{
					return false;
				}
			}

			foreach (AttendanceModel attendance in attendanceList)
			{
                // The date gate here takes the date part of the site time. The roll-call entry is
                // saved whether or not the row is written.
                DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
				if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
					return false;

				if ((await App.DB.SaveRollCall(actionName, actionTypeId, attendance, null)) <= 0)
					return false;
			}
			return true;
        }

        /// <summary>
        /// Signs out the driver.
        /// </summary>
        /// <returns>The driver sign out.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        private async Task<bool> DriverSignOut(string actionName, int typeId, int methodId, ChildModel selectedChild)
        {
			// Driver counterpart of SiteSignOut: roll call only, no widening, and no adjustment by
			// booked times.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
        
			int actionTypeId = 0;
			// set target actionTypeId
			foreach (AttendanceModel attendance in attendanceList)
			{
                DateTime dt = DateTimeCenter.GetSiteTime(attendance.SiteId);
				// Any method other than roll call returns false on the first record, before any
				// change.
				if (methodId == (int)SignInOutMethodEnum.RollCall)
				{
					if ("Pickup Sign Out".Equals(actionName))
					{
						attendance.PickupSignOutOn = dt;
						attendance.PickupSignOutBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						actionTypeId = (int)ActionTypeEnum.PickupOut;
						// Driver statuses reuse RollCallStatusEnum values on PickupStatus and
						// DeliveryStatus, so the thresholds of the driver undo methods apply to
						// them.
						attendance.PickupStatus = (int)RollCallStatusEnum.In_SignedOut;
					}
					else if ("Drop Off Sign Out".Equals(actionName))
					{
						attendance.DeliverySignOutOn = dt;
						attendance.DeliverySignOutBy = string.Format(AppResources.labelRollCallBy, App.CurrentUser.DisplayName);
						actionTypeId = (int)ActionTypeEnum.DeliveryOut;
						attendance.DeliveryStatus = (int)RollCallStatusEnum.In_SignedOut;
					}
				}
				else
				{
					return false;
				}
			}

			foreach (AttendanceModel attendance in attendanceList)
			{
                DateTime dt = DateTimeCenter.GetSiteDate(attendance.SiteId);
                // Row written only on the record's own day; the roll-call entry is saved
                // regardless.
                if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
					return false;

				if ((await App.DB.SaveRollCall(actionName, actionTypeId, attendance, null)) <= 0)
					return false;
			}
			return true;
        }

        /// <summary>
        /// Signs the driver in absent.
        /// </summary>
        /// <returns>The driver in absent.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        /// <param name="absentReason">Absent reason.</param>
        private async Task<bool> DriverSignInAbsent(string actionName, int typeId, ChildModel selectedChild, string absentReason)
        {
			// Marks the named driver leg absent for every record in the child's list, writing and
			// logging each record before moving on to the next.
			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
				return false;

			int action_id = -1;
			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			foreach (AttendanceModel attendance in attendanceList)
			{
				// The reason goes to NoPickUpReason or NoDeliveryReason. AbsentReason, which
				// HasAbsentReason and GetAbsentReason read for every leg, is not changed here.
				if ("Pickup Sign In".Equals(actionName))
				{
					attendance.HasPickedUp = false;
					attendance.NoPickUpReason = absentReason;
					attendance.PickupSignInOn = null;
					attendance.PickupSignInBy = null;
					attendance.PickupStatus = (int)RollCallStatusEnum.Absent;
					action_id = (int)ActionTypeEnum.PickupAbsent;
				}
				else if ("Drop Off Sign In".Equals(actionName))
				{
					attendance.NoDeliveryReason = absentReason;
					attendance.DeliverySignInOn = null;
					attendance.DeliverySignInBy = null;
					attendance.DeliveryStatus = (int)RollCallStatusEnum.Absent;
					action_id = (int)ActionTypeEnum.DeliveryAbsent;
				}

                DateTime dt = DateTimeCenter.GetSiteDate(attendance.SiteId);
                // A failure stops the loop, so later records keep their earlier values both in
                // memory and in storage.
                if (dt.Date == attendance.Day.Date && !App.DB.UpdateAttendance(actionName, attendance))
					return false;

				if ((await App.DB.SaveRollCall(actionName, action_id, attendance, null)) <= 0)
					return false;
			}

			return true;
        }

        /// <summary>
        /// Undoes the driver sign in.
        /// </summary>
        /// <returns>Returns CommonResult object to the UI handlers to render the response & outcome of the operation.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        /// <param name="typeId">Attendance type id</param>
        private async Task<CommonResult<bool>> DriverUndoSignIn(string actionName, int typeId, ChildModel selectedChild)
        {
			// Reverses a driver sign-in for the leg named by actionName. All records are cleared
			// first, then all are saved.
			CommonResult<bool> result = new CommonResult<bool>();
			result.ErrorMessage = string.Empty; result.IsSuccess = false;

			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
			{
				result.ErrorMessage = AppResources.rollcallNoAttendance;
				result.IsSuccess = false; 
				return result;
			}

			int action_id = -1;
			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;
			bool hasUpdated = false;

			// UNDO
			foreach (AttendanceModel attendance in attendanceList)
			{
				// && binds tighter than ||, so each status test applies only with its own action
				// name. A null status compares false and passes the check.
				if ("Pickup Sign In Done".Equals(actionName) && attendance.PickupStatus > 4
					|| "Drop Off Sign In Done".Equals(actionName) && attendance.DeliveryStatus > 4)
				{	// undo not allowed
					result.ErrorMessage = AppResources.rollcallUndoSignOut;
					result.IsSuccess = false;
					return result;
				}

				// Only the named leg is cleared and the other leg's fields stay. Names outside
				// these two cases leave the record unchanged.
				switch (actionName)
				{
					case "Pickup Sign In Done":
						attendance.HasPickedUp = false;
						attendance.PickupSignInBy = null;
						attendance.PickupSignInOn = null;
						attendance.NoPickUpReason = null;
						attendance.PickupStatus = null;
						action_id = (int)ActionTypeEnum.PickupInClear;
						break;
					case "Drop Off Sign In Done":
						attendance.DeliverySignInBy = null;
						attendance.DeliverySignInOn = null;
						attendance.NoDeliveryReason = null;
						attendance.DeliveryStatus = null;
						action_id = (int)ActionTypeEnum.DeliveryInClear;
						break;
				}
			}

			// SAVE for all
			foreach (AttendanceModel attendance in attendanceList)
			{
				hasUpdated = App.DB.UpdateAttendance(actionName, attendance);
				if (!hasUpdated)
				{
					result.ErrorMessage = AppResources.rollcallFailUpdate;
					result.IsSuccess = false; 
					return result;
				}

				hasUpdated = (await App.DB.SaveRollCall(actionName, action_id, attendance, null)) > 0;
				if (!hasUpdated)
				{
					result.ErrorMessage = AppResources.rollcallFailPersist;
					result.IsSuccess = false; 
					return result;
				}
			}

			// An empty list leaves hasUpdated false, so the result is a failure with an empty
			// message.
			if (hasUpdated)
			{
				result.IsSuccess = true;
			}
			return result;		
        }

        /// <summary>
        /// Undoes the driver sign out.
        /// </summary>
        /// <returns>Returns CommonResult object to the UI handlers to render the response & outcome of the operation.</returns>
        /// <param name="actionName">Action name.</param>
        /// <param name="selectedChild">Selected child.</param>
        /// <param name="typeId">Attendance type id.</param>
        private async Task<CommonResult<bool>> DriverUndoSignOut(string actionName, int typeId, ChildModel selectedChild)
        {
			// Reverses a driver sign-out. Each status test is paired with its own action name, as
			// in DriverUndoSignIn.
			CommonResult<bool> result = new CommonResult<bool>();
			result.ErrorMessage = string.Empty; result.IsSuccess = false;

			IList<AttendanceModel> rawList = DataManager.Instance.RawList;
			if (rawList == null || rawList.Count() == 0)
			{
				result.ErrorMessage = AppResources.rollcallNoAttendance;
				result.IsSuccess = false; 
				return result;
			}

			int action_id = -1;
			List<AttendanceModel> attendanceList = selectedChild.AttendanceList;

			// UNDO
			foreach (AttendanceModel attendance in attendanceList)
			{
				// A null status counts as 0, so it is rejected too.
				if ("Pickup Sign Out Done".Equals(actionName) && (attendance.PickupStatus ?? 0) < 5
					|| "Drop Off Sign Out Done".Equals(actionName) && (attendance.DeliveryStatus ?? 0) < 5)
				{	// undo not allowed
					result.ErrorMessage = AppResources.rollcallInvalid;
					result.IsSuccess = false;
					return result;
				}

				// Subtracting 4 takes the status back out of the sign-out range. The leg's sign-in
				// time and name stay.
				switch (actionName)
				{
					case "Pickup Sign Out Done":
						attendance.PickupSignOutOn = null;
						attendance.PickupSignOutBy = null;
						attendance.PickupStatus = attendance.PickupStatus - 4;
						action_id = (int)ActionTypeEnum.PickupOutClear;
						break;
					case "Drop Off Sign Out Done":
						attendance.DeliverySignOutOn = null;
						attendance.DeliverySignOutBy = null;
						attendance.DeliveryStatus = attendance.DeliveryStatus - 4;
						action_id = (int)ActionTypeEnum.DeliveryOutClear;
						break;
				}
			}

			// SAVE for all
			foreach (AttendanceModel attendance in attendanceList)
			{
				if (!App.DB.UpdateAttendance(actionName, attendance))
				{
					result.ErrorMessage = AppResources.rollcallFailUpdate;
					result.IsSuccess = false; 
					return result;
				}

				if ((await App.DB.SaveRollCall(actionName, action_id, attendance, null)) <= 0)
				{
					result.ErrorMessage = AppResources.rollcallFailPersist;
					result.IsSuccess = false; 
					return result;
				}
			}

			// An empty list skips both loops and still reports success.
			result.IsSuccess = true;
			return result;		
        }

		/// <summary>
		/// Gets the on site sign in time.
		/// </summary>
		/// <returns>The on site sign in time.</returns>
		/// <param name="attendance">Attendance.</param>
		public string GetOnSiteSignInTime(AttendanceModel attendance)
		{
			// Formats a single record. The hh:mmtt pattern gives 12-hour time with the culture's
			// AM/PM designator, for example 08:05AM. Returns empty when no start is set, whatever
			// the status.
			DateTime? signInTime = attendance.ActualStart;
			string signInBy = attendance.SignedInBy;
			if (signInTime != null)
			{
				return string.Format(AppResources.rollcallOnSiteSignInTime, signInTime.Value.ToString("hh:mmtt"), signInBy);
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the on site sign out time.
		/// </summary>
		/// <returns>The on site sign out time.</returns>
		/// <param name="attendance">Attendance.</param>
		public string GetOnSiteSignOutTime(AttendanceModel attendance)
		{
			// Same shape as the sign-in text; SignedBy holds the sign-out name.
			string signedOutBy = attendance.SignedBy;
			DateTime? signOutTime = attendance.ActualEnd;
			if (signOutTime != null)
			{
				return string.Format(AppResources.rollcallOnSiteSignOutTime, signOutTime.Value.ToString("hh:mmtt"), signedOutBy);
			}
			return string.Empty;
		}

        /// <summary>
        /// Gets the sign in time.
        /// </summary>
        /// <returns>The sign in time.</returns>
        /// <param name="child">Child.</param>
		/// <param name="actionName">Action of the current tile</param>
		public string GetSignInTime(ChildModel child, string actionName)
		{
			// The status comes from the first record only, through x.RollCallStatus(actionName),
			// and must pass AttendanceBLL.IsSignIn before any text is shown.
			AttendanceBLL bll = new AttendanceBLL();
			ActionTakenFrom action = GetActionTakenFrom(actionName);
			// A null list makes the status null through ?., and every branch then returns empty.
			int? status = child.AttendanceList?.Select(x => x.RollCallStatus(actionName)).FirstOrDefault();
			DateTime? signInTime;
			string signInBy;
			switch (action)
			{
				case ActionTakenFrom.OnSite:
					// On site shows the earliest ActualStart across the records; Min over nullable
					// values skips nulls and gives null for an empty list. The name shown is the
					// first record's.
					signInTime = child.AttendanceList?.Min(x => x.ActualStart);
					signInBy = child.AttendanceList?.Select(x => x.SignedInBy).FirstOrDefault();
					if (signInTime != null && status != null && bll.IsSignIn(status.Value))
					{
						return string.Format(AppResources.rollcallOnSiteSignInTime,
											signInTime.Value.ToString("hh:mmtt"), signInBy);
					}
					break;
				case ActionTakenFrom.Pickup:
					// Driver legs read the first record's time and name only.
					signInBy = child.AttendanceList?.Select(x => x.PickupSignInBy).FirstOrDefault();
					signInTime = child.AttendanceList?.Select(x => x.PickupSignInOn).FirstOrDefault();
					if (signInTime != null && status != null && bll.IsSignIn(status.Value))
					{
						return string.Format(AppResources.rollcallDriverGetOnTime,
											signInTime.Value.ToString("hh:mmtt"), signInBy);
					}
					break;
				case ActionTakenFrom.Delivery:
					signInBy = child.AttendanceList?.Select(x => x.DeliverySignInBy).FirstOrDefault();
					signInTime = child.AttendanceList?.Select(x => x.DeliverySignInOn).FirstOrDefault();
					if (signInTime != null && status != null && bll.IsSignIn(status.Value))
					{
						return string.Format(AppResources.rollcallDriverGetOnTime,
											signInTime.Value.ToString("hh:mmtt"), signInBy);
					}
					break;
			}
			return string.Empty;
		}

        /// <summary>
        /// Gets the sign out time.
        /// </summary>
        /// <returns>The sign out time.</returns>
        /// <param name="child">Child.</param>
		/// <param name="actionName">Action of the current tile</param>
		public string GetSignOutTime(ChildModel child, string actionName)
		{
			// Same pattern as GetSignInTime, with AttendanceBLL.IsSignOut as the status check.
			AttendanceBLL bll = new AttendanceBLL();
			ActionTakenFrom action = GetActionTakenFrom(actionName);
			int? status = child.AttendanceList?.Select(x => x.RollCallStatus(actionName)).FirstOrDefault();
			DateTime? signOutTime;
			string signedOutBy;
			switch (action)
			{
				case ActionTakenFrom.OnSite:
					signedOutBy = child.AttendanceList?.Select(x => x.SignedBy).FirstOrDefault();
					// On site shows the latest ActualEnd across the records, the session closed at
					// the real sign-out time when others were closed at their booked end.
					signOutTime = child.AttendanceList?.Max(x => x.ActualEnd);
					if (signOutTime != null && status != null && bll.IsSignOut(status.Value))
					{
						return string.Format(AppResources.rollcallOnSiteSignOutTime,
											signOutTime.Value.ToString("hh:mmtt"), signedOutBy);
					}
					break;
				case ActionTakenFrom.Pickup:
					// Driver legs read the first record's sign-out time and name only.
					signedOutBy = child.AttendanceList?.Select(x => x.PickupSignOutBy).FirstOrDefault();
					signOutTime = child.AttendanceList?.Select(x => x.PickupSignOutOn).FirstOrDefault();
					if (signOutTime != null && status != null && bll.IsSignOut(status.Value))
					{
						return string.Format(AppResources.rollcallDriverGetOffTime,
											signOutTime.Value.ToString("hh:mmtt"), signedOutBy);
					}
					break;
				case ActionTakenFrom.Delivery:
					signedOutBy = child.AttendanceList?.Select(x => x.DeliverySignOutBy).FirstOrDefault();
					signOutTime = child.AttendanceList?.Select(x => x.DeliverySignOutOn).FirstOrDefault();
					if (signOutTime != null && status != null && bll.IsSignOut(status.Value))
					{
						return string.Format(AppResources.rollcallDriverGetOffTime,
											signOutTime.Value.ToString("hh:mmtt"), signedOutBy);
					}
					break;
			}
			return string.Empty;
		}

        /// <summary>
        /// Gets the on site absent reason.
        /// </summary>
        /// <returns>The on site absent reason.</returns>
        /// <param name="attendance">Attendance.</param>
		public string GetOnSiteAbsentReason(AttendanceModel attendance)
		{
			// Returns an empty string instead of formatted text when no reason is stored.
			string reason = attendance.AbsentReason;
			if (string.IsNullOrEmpty(reason))
				return "";
			return string.Format(AppResources.formatAbsentReason, reason);
		}

        /// <summary>
        /// Gets the absent reason.
        /// </summary>
        /// <returns>The absent reason.</returns>
        /// <param name="child">Child.</param>
        /// <param name="actionName">Action name.</param>
        public string GetAbsentReason(ChildModel child, string actionName)
        {
			// Checked first through HasAbsentReason, which uses the same leg rules, so an unknown
			// action name gives empty.
			if (HasAbsentReason(child, actionName))
			{
				switch (GetActionTakenFrom(actionName))
				{
					case ActionTakenFrom.OnSite:
						// On site returns the first record's reason, the same record
						// HasAbsentReason tested.
						return child.AttendanceList?.Select(x => x.AbsentReason).FirstOrDefault();
					case ActionTakenFrom.Pickup:
					case ActionTakenFrom.Delivery:
						// Driver legs return the first non-empty AbsentReason found in any record.
						foreach (AttendanceModel attendance in child.AttendanceList)
						{
							if (!string.IsNullOrEmpty(attendance.AbsentReason))
							{
								return attendance.AbsentReason;
							}
						}
						break;
				}
			}
			return string.Empty;
        }

        /// <summary>
        /// Check if the child has an absent reason for this session.
        /// </summary>
        public bool HasAbsentReason(ChildModel child, string actionName)
        {
            // On site looks only at the first record, while driver legs accept any record. On
            // site, a null or empty list gives false.
            switch (GetActionTakenFrom(actionName))
            {
				case ActionTakenFrom.OnSite:
					return !string.IsNullOrEmpty(child.AttendanceList?.Select(x => x.AbsentReason).FirstOrDefault());
                case ActionTakenFrom.Pickup:
                case ActionTakenFrom.Delivery:
                    foreach (AttendanceModel attendance in child.AttendanceList)
                    {
                        if (!string.IsNullOrEmpty(attendance.AbsentReason))
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
		}
	}
}
