/*
 * Business rules for the sign-in and sign-out flow, built on BaseBLL. The class decides whether
 * SMS notices may go out, builds one SMS per reachable contact and posts the whole batch as a
 * single JSON request. It groups programs and their sessions from DataManager for display, and it
 * works out early sign-in and late sign-out fees from site time and the thresholds in
 * App.CurrentSetting. It also turns attendance rows into program and session lists. Regular
 * programs are keyed by ProgramCategory fields; Holiday, Class and Camp programs are keyed by Spt
 * fields. SelectAttendanceFromSession uses the same keys to match rows back to a session.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Settings;

namespace Provider
{
    /// <summary>
    /// Has no fields of its own; each method either works only on its arguments or reads shared
    /// state from App.CurrentSetting, Settings or DataManager.Instance.
    /// </summary>
    public class ProgramBLL : BaseBLL
    {
        public ProgramBLL()
        {
        }

        #region SMS notification rules related


        /// <summary>
        /// Both checks must pass: SMS must be switched on in the current settings, and
        /// IsCurrentDate must accept the date for Settings.CurrentSiteId. Any other date gives
        /// false even when SMS is on.
        /// </summary>
        public bool IsSmsNotificationAllowed(DateTime selectedDate)
        {
            //If the setting is off, return false.
            if (!App.CurrentSetting.IsSMSEnabled)
            {
                return false;
            }

            //If selected date is not today then return false.
            if (!IsCurrentDate(selectedDate, Settings.CurrentSiteId))
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Levels add up, because each check uses &gt;= on the enum's underlying values.
        /// ParentAndGuardianOne adds the parent, ParentAndGuardianOneAndTwo also adds secondary
        /// parents, and ParentAndGuardianAndEmergency also adds emergency contacts. For example, a
        /// child with a parent mobile and two secondary parents, one of whom has no mobile, gives 2
        /// messages at ParentAndGuardianOneAndTwo. An empty contact list still posts an empty JSON
        /// array.
        /// </summary>
        public async Task<CommonResult<string>> SendSms(SmsNotification.Level level, SmsNotification.Type smsType, IList<SmsContactViewModel> smsContacts, string messageTemplate)
        {
            // Worked out once from smsType and shared by every message in the batch.
            var messageType = SmsNotification.GetMessageType(smsType);
            //Create the SmsList.
            var smsList = new List<SmsDTO>();

            //Now based on the level prepare the lists.
            foreach (var child in smsContacts)
            {
                // Reordering the Level enum values would change which contacts each level reaches.
                if (level >= SmsNotification.Level.ParentAndGuardianOne)
                {
                    if (!string.IsNullOrWhiteSpace(child.ParentMobile))
                    {
                        // The contact-name placeholder gets the parent's name, while the
                        // child-name and head-office placeholders are the same across one child's
                        // messages.
                        var messageBody = messageTemplate.
                                            Replace(Constants.SmsMsgContactNamePlaceHolder, child.ParentName).
                                            Replace(Constants.SmsMsgChildNamePlaceHolder, child.ChildName).
                                            Replace(Constants.SmsMsgHeadQuaterName, App.CurrentSetting.HeadOfficeName);
                        var sms = new SmsDTO()
                        {
                            RecipientName = child.ParentName,
                            RecipientMobile = child.ParentMobile,
                            MessageType = messageType,
                            MessageBody = messageBody
                        };

                        smsList.Add(sms);
                    }

                }

                if (level >= SmsNotification.Level.ParentAndGuardianOneAndTwo)
                {
                    // Only SecondaryParent contacts are used here; blank or whitespace mobiles are
                    // skipped below, so such contacts get no message.
                    foreach (var contact in child.Contacts.Where(x => x.ContactType.Equals(ContactType.SecondaryParent)).ToList())
                    {
                        if (!string.IsNullOrWhiteSpace(contact.Mobile))
                        {
                            var messageBody = messageTemplate.Replace(Constants.SmsMsgContactNamePlaceHolder, contact.DisplayName).
                                            Replace(Constants.SmsMsgChildNamePlaceHolder, child.ChildName).
                                            Replace(Constants.SmsMsgHeadQuaterName, App.CurrentSetting.HeadOfficeName);
                            var sms = new SmsDTO()
                            {
                                RecipientName = contact.DisplayName,
                                RecipientMobile = contact.Mobile,
                                MessageType = messageType,
                                MessageBody = messageBody
                            };

                            smsList.Add(sms);
                        }

                    }
                }

                if (level >= SmsNotification.Level.ParentAndGuardianAndEmergency)
                {
                    // Emergency contacts get the same template, with their own DisplayName in the
                    // contact-name placeholder.
                    foreach (var contact in child.Contacts.Where(x => x.ContactType.Equals(ContactType.EmergencyContact)).ToList())
                    {
                        if (!string.IsNullOrWhiteSpace(contact.Mobile))
                        {
                            var messageBody = messageTemplate.Replace(Constants.SmsMsgContactNamePlaceHolder, contact.DisplayName).
                                            Replace(Constants.SmsMsgChildNamePlaceHolder, child.ChildName).
                                           Replace(Constants.SmsMsgHeadQuaterName, App.CurrentSetting.HeadOfficeName);
                            var sms = new SmsDTO()
                            {
                                RecipientName = contact.DisplayName,
                                RecipientMobile = contact.Mobile,
                                MessageType = messageType,
                                MessageBody = messageBody
                            };

                            smsList.Add(sms);
                        }

                    }
                }

            }

            // The whole batch goes in one request, so the CommonResult returned is the server's
            // reply for all messages together.
            var jsonRequest = JsonConvert.SerializeObject(smsList);
            return await new HttpRequestClient().PostJsonRequest<string>(Constants.PathSendSms, jsonRequest);
        }

        #endregion
        #region New Sign way related

        /// <summary>
        /// list of programs that still have unaccounted children
        /// </summary>
        /// <returns></returns>
        public async Task<IList<ProgramModel>> GetWithChildOnSiteList(string actionName, DateTime selectedDate, FilterModel localFilter = null)
        {
            // program with children
            var programList = await DataManager.Instance.GetProgramList(selectedDate, actionName, localFilter);
            // Keeps only programs where UnaccountedCount is above zero; a program with every child
            // accounted for is dropped.
            return programList.Where(x => x.UnaccountedCount > 0).ToList();
        }


        /// <summary>
        /// Builds one display group per program, in the order DataManager returns them. Each group
        /// is titled with the program's name and has an empty short name.
        /// </summary>
        public async Task<ObservableCollection<GroupViewModel<ProgramViewModel>>> GetGrouppedProgramByName(DateTime dateTime, string actionName)
        {
            var groupedData = new ObservableCollection<GroupViewModel<ProgramViewModel>>();
            var programList = await DataManager.Instance.GetProgramList(dateTime, actionName);
            foreach (var program in programList)
            {
                var group = new GroupViewModel<ProgramViewModel>
                {
                    LongName = program.Name,
                    ShortName = ""
                };
                // Session rows follow the program's own row, if it has one, in the order the
                // program holds them.
                var sessions = program.Sessions;
                // A Class program adds no row for itself, so its group lists only its
                // sessions.
                if (program.TypeId != (int)ProgramTypeEnum.Class)
                {
                    group.Add(new ProgramViewModel(program));
                }

                foreach (var session in sessions)
                    group.Add(new ProgramViewModel(session));

                groupedData.Add(group);
            }

            return groupedData;
        }

        /// <summary>
        /// Only the exact, case-sensitive action names "Sign In" and "Sign Out" are handled; any
        /// other name returns an empty string. Sign In checks the first attendance and Sign Out the
        /// last, so the list must not be empty for these actions. The message is returned only when
        /// the fee is above zero, and it does not include the amount.
        /// </summary>
        public string GetExtraChargeMessage(IList<AttendanceModel> attendances, string actionName)
        {
            var strMessage = "";
            decimal extraCharge = 0;
            if (actionName.Equals("Sign In"))
            {
                extraCharge = GetSignInExtraFee(attendances[0]);
                strMessage = AppResources.messageEarlySignIn;
            }

            if (actionName.Equals("Sign Out"))
            {
                extraCharge = GetSignOutExtraFee(attendances[(attendances.Count) - 1]);
                strMessage = AppResources.messageLateSignOut;
            }

            if (extraCharge > 0)
                return strMessage;

            return "";
        }

        /// <summary>
        /// Compares only the time of day of the booked start and the site's current time, so dates
        /// are ignored. A missing BeforeThreshold or ExtraMinRate means no fee. Example: booked
        /// start 15:00, site time 14:40, threshold 3, rate 0.5. That gives a 20-minute difference
        /// and 17 minutes past the threshold, so the result is 0.5 × 20 = 10.
        /// </summary>
        public decimal GetSignInExtraFee(AttendanceModel model)
        {
            var threshHold = App.CurrentSetting.BeforeThreshold;
            var extraMinuteRate = App.CurrentSetting.ExtraMinRate;
            if (threshHold == null) return 0;
            if (extraMinuteRate == null) return 0;
            // Get time  differences
            // Ex. 1:00:00-12:40:00 = 20 minutes
            var beforeTimeDiff = (model.BookedStart.TimeOfDay.TotalMinutes - DateTimeCenter.GetSiteTime(model.SiteId).TimeOfDay.TotalMinutes);

            // A negative difference means the child arrived after the booked start, so there is
            // nothing to charge.
            if (beforeTimeDiff < 0) return 0;

            // Get difference and get the extra time and threshold 20 min - 3 = 17 
            var minuteExtra = beforeTimeDiff - threshHold;

            // Check if pass the threshold
            if (minuteExtra <= 0) return 0;

            // Charge the rate for every minute of the time difference
            return (Decimal)extraMinuteRate * (Decimal)beforeTimeDiff;
        }

        /// <summary>
        /// Mirrors GetSignInExtraFee, but measures how far the site's current time is past the
        /// booked end and uses AfterThreshold. Example: booked end 18:00, site time 18:10,
        /// threshold 15. The difference is 10 minutes and 10 − 15 = −5, so the fee is 0.
        /// </summary>
        public decimal GetSignOutExtraFee(AttendanceModel model)
        {
            var threshHold = App.CurrentSetting.AfterThreshold;
            var extraMinuteRate = App.CurrentSetting.ExtraMinRate;
            if (threshHold == null) return 0;
            if (extraMinuteRate == null) return 0;
            // Get time  differences
            // Ex. 1:00:00-12:40:00 = 20 minutes
            var afterTimeDiff = (DateTimeCenter.GetSiteTime(model.SiteId).TimeOfDay.TotalMinutes - model.BookedEnd.TimeOfDay.TotalMinutes);

            // A site time before the booked end means the child left on time, so there is no fee.
            if (afterTimeDiff < 0) return 0;

            // Get difference and get the extra time and threshold 20 min - 3 = 17 
            var minuteExtra = afterTimeDiff - threshHold;

            // Check if pass the threshold
            if (minuteExtra <= 0) return 0;

            // Charge the rate for every minute of the time difference
            return (Decimal)extraMinuteRate * (Decimal)afterTimeDiff;
        }

        /// <summary>
        /// Matches attendance rows to a session using the same keys the Get*Sessions builders group
        /// by. That way a session built from a list selects back exactly the rows it came from.
        /// Regular uses ProgramCategoryId and SptName. Holiday and Camp use SptId and SessionName.
        /// Class uses SptId and SptName. Any other TypeId gives an empty list.
        /// </summary>
        public IList<AttendanceModel> SelectAttendanceFromSession(SessionModel session,
            IEnumerable<AttendanceModel> childAttendData)
        {
            switch (session.TypeId)
            {
                case (int) ProgramTypeEnum.Regular:
                    return childAttendData.Where(x => x.ProgramCategoryId == session.Id && x.SptName == session.SessionName).Select(x => x).ToList();
                case (int)ProgramTypeEnum.Holiday:
                case (int)ProgramTypeEnum.Camp:
                    return childAttendData.Where(x => x.SptId == session.Id && x.SessionName == session.SessionName).Select(x => x).ToList();
                case (int)ProgramTypeEnum.Class:
                    return childAttendData.Where(x => x.SptId == session.Id && x.SptName == session.SessionName).Select(x => x).ToList();
            }

            return new List<AttendanceModel>();
        }

        /// <summary>
        /// Sends the program to the session builder for its type. Holiday and Camp share one
        /// builder; an unknown TypeId returns an empty list.
        /// </summary>
        public IList<ProgramModel> GetSessionByProgram(IEnumerable<AttendanceModel> attendanceList, ProgramModel program)
        {
            switch (program.TypeId)
            {
                case (int) ProgramTypeEnum.Regular:
                    return GetRegularSessions(program, attendanceList);
                case (int)ProgramTypeEnum.Class:
                    return GetClassSessions(program, attendanceList);
                case (int)ProgramTypeEnum.Holiday:
                case (int)ProgramTypeEnum.Camp:
                    return GetOtherSessions(program, attendanceList);
            }

            return new List<ProgramModel>();
        }

        /// <summary>
        /// Makes one SessionModel for each distinct SptName among the rows whose ProgramCategoryId
        /// equals the program's Id. Each one copies the program's Id, name, type and sign-in and
        /// sign-out methods. Groups follow the order in which each SptName first appears, and no
        /// matching rows gives an empty list.
        /// </summary>
        public IList<ProgramModel> GetRegularSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.ProgramCategoryId == program.Id)
                .GroupBy(x => x.SptName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// Like GetRegularSessions, but Class rows are matched on SptId instead of
        /// ProgramCategoryId, and are still split by SptName.
        /// </summary>
        public IList<ProgramModel> GetClassSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.SptId == program.Id)
                .GroupBy(x => x.SptName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// Holiday and Camp rows are matched on SptId but split by SessionName, which is the key
        /// SelectAttendanceFromSession later compares for these types.
        /// </summary>
        public IList<ProgramModel> GetOtherSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.SptId == program.Id)
                .GroupBy(x => x.SessionName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// GET SESSIONS WITH STATUS
        /// </summary>
        /// <param name="program"></param>
        /// <param name="attendanceList"></param>
        /// <param name="action"></param>
        /// <param name="rollCallStatus"></param>
        /// <returns></returns>
        public IList<ProgramModel> GetRegularSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            // Adds counts to each session. TotalCount is the number of distinct ChildIds in the
            // session. AccountedCount is the number of distinct children with at least one row
            // whose RollCallStatus(action) is strictly above rollCallStatus. Example: child A has
            // rows with status 1 and 3 and child B one row with status 0. With a threshold of 1
            // this gives Total 2 and Accounted 1.
            return attendanceList.Where(x => x.ProgramCategoryId == program.Id)
                .GroupBy(x => x.SptName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                    TotalCount = x.GroupBy(c => c.ChildId).Count(),
                    AccountedCount = x.Where(c => c.RollCallStatus(action) > rollCallStatus)
                    .GroupBy(c => c.ChildId).Count(),
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// Same counting as the Regular overload, applied to the Class matching on SptId and
        /// grouping by SptName.
        /// </summary>
        public IList<ProgramModel> GetClassSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            return attendanceList.Where(x => x.SptId == program.Id)
                .GroupBy(x => x.SptName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                    TotalCount = x.GroupBy(c => c.ChildId).Count(),
                    AccountedCount = x.Where(c => c.RollCallStatus(action) > rollCallStatus)
                    .GroupBy(c => c.ChildId) .Count(),
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// Same counting, applied to the Holiday and Camp grouping by SessionName.
        /// </summary>
        public IList<ProgramModel> GetOtherSessions(ProgramModel program, IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            return attendanceList.Where(x => x.SptId == program.Id)
                .GroupBy(x => x.SessionName)
                .Select(x => new SessionModel
                {
                    Id = program.Id,
                    Name = program.Name,
                    TypeId = program.TypeId,
                    SessionName = x.Key,
                    SignInMethodId = program.SignInMethodId,
                    SignOutMethodId = program.SignOutMethodId,
                    TotalCount = x.GroupBy(c => c.ChildId).Count(),
                    AccountedCount = x.Where(c => c.RollCallStatus(action) > rollCallStatus)
                    .GroupBy(c => c.ChildId).Count(),
                })
                .ToList<ProgramModel>();
        }

        /// <summary>
        /// Makes one ProgramModel per distinct combination of category type, id, code, name and
        /// sign-in and sign-out methods. Rows of one category that differ in code or method ids
        /// therefore give separate entries with the same Id. Missing method ids become 0.
        /// </summary>
        public IList<ProgramModel> GetRegularPrograms(IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.ProgramCategoryTypeId == (int) ProgramTypeEnum.Regular)
                .GroupBy(x => new
                    {x.ProgramCategoryTypeId, x.ProgramCategoryId, x.ProgramCategoryCode, x.ProgramCategoryName, x.SignInMethodId, x.SignOutMethodId})
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.ProgramCategoryId,
                    Name = g.Key.ProgramCategoryName,
                    TypeId = g.Key.ProgramCategoryTypeId ?? 0,
                    SignInMethodId = g.Key.SignInMethodId ?? 0,
                    SignOutMethodId = g.Key.SignOutMethodId ?? 0,
                })
                .ToList();
        }
    

        /// <summary>
        /// Holiday, Class and Camp programs take their Id and Name from SptId and SptName rather
        /// than from the category fields. The key also includes the type and method ids, so the
        /// same Spt can appear more than once.
        /// </summary>
        public IList<ProgramModel> GetOtherPrograms(IEnumerable<AttendanceModel> attendanceList)
        {
            return attendanceList.Where(x => x.ProgramCategoryTypeId == (int) ProgramTypeEnum.Holiday ||
                                             x.ProgramCategoryTypeId == (int)ProgramTypeEnum.Class ||
                                             x.ProgramCategoryTypeId == (int)ProgramTypeEnum.Camp)
                .GroupBy(x => new
                {
                    x.ProgramCategoryTypeId, x.SptId, x.SptName, x.SignInMethodId, x.SignOutMethodId
                })
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.SptId,
                    Name = g.Key.SptName,
                    TypeId = g.Key.ProgramCategoryTypeId ?? 0,
                    SignInMethodId = g.Key.SignInMethodId ?? 0,
                    SignOutMethodId = g.Key.SignOutMethodId ?? 0,
                })
                .ToList();
        }

        /// <summary>
        /// Same grouping as the other GetRegularPrograms overload, plus per-program TotalCount and
        /// AccountedCount counted by distinct ChildId, as in the session overloads.
        /// </summary>
        public IList<ProgramModel> GetRegularPrograms(IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            return attendanceList.Where(x => x.ProgramCategoryTypeId == (int) ProgramTypeEnum.Regular)
                .GroupBy(x => new
                    {x.ProgramCategoryTypeId, x.ProgramCategoryId, x.ProgramCategoryCode, x.ProgramCategoryName, x.SignInMethodId, x.SignOutMethodId})
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.ProgramCategoryId,
                    Name = g.Key.ProgramCategoryName,
                    TypeId = g.Key.ProgramCategoryTypeId ?? 0,
                    SignInMethodId = g.Key.SignInMethodId ?? 0,
                    SignOutMethodId = g.Key.SignOutMethodId ?? 0,
                    TotalCount = g.GroupBy(c => c.ChildId).Count(),
                    AccountedCount = g.Where(c => c.RollCallStatus(action) > rollCallStatus)
                    .GroupBy(c => c.ChildId).Count(),
                })
                .ToList();
        }

        /// <summary>
        /// Same grouping as the other GetOtherPrograms overload, plus counts of distinct children
        /// in total and of those whose roll-call status for the action is above rollCallStatus.
        /// </summary>
        public IList<ProgramModel> GetOtherPrograms(IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            return attendanceList.Where(x => x.ProgramCategoryTypeId == (int) ProgramTypeEnum.Holiday ||
                                             x.ProgramCategoryTypeId == (int)ProgramTypeEnum.Class ||
                                             x.ProgramCategoryTypeId == (int)ProgramTypeEnum.Camp)
                .GroupBy(x => new
                    {x.ProgramCategoryTypeId, x.SptId, x.SptName, x.SignInMethodId, x.SignOutMethodId})
                .Select(g => new ProgramModel()
                {
                    Id = g.Key.SptId,
                    Name = g.Key.SptName,
                    TypeId = g.Key.ProgramCategoryTypeId ?? 0,
                    SignInMethodId = g.Key.SignInMethodId ?? 0,
                    SignOutMethodId = g.Key.SignOutMethodId ?? 0,
                    TotalCount = g.GroupBy(c => c.ChildId).Count(),
                    AccountedCount = g.Where(c => c.RollCallStatus(action) > rollCallStatus)
                    .GroupBy(c => c.ChildId).Count(),
                })
                .ToList();
        }

        /// <summary>
        /// Its fields have the same names as the key GetRegularPrograms groups by.
        /// </summary>
        public class Regular
        {
            public int? ProgramCategoryTypeId;
            public int ProgramCategoryId;
            public string ProgramCategoryCode;
            public string ProgramCategoryName;
            public int? SignInMethodId;
            public int? SignOutMethodId;
        }

        /// <summary>
        /// Its fields have the same names as the key GetOtherPrograms groups by.
        /// </summary>
        public class Others
        {
            public int? ProgramCategoryTypeId;
            public int SptId;
            public string SptName;
            public int? SignInMethodId;
            public int? SignOutMethodId;
        }
        #endregion
    }
}
