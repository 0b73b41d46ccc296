/*
 * Stores feeder schools for a site, reads them back through SchoolDAL, and groups attendance
 * records into per-classroom counts. Save writes each school in turn and lets an optional progress
 * callback stop the loop. The lookup methods load the site's whole feeder school list and then
 * filter it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    public class SchoolBLL : BaseBLL
    {

        public async Task<CommonResult<bool>> Save(int siteId, IList<FeederSchool> schoolList, Func<int, Task<bool>> progress = null)
        {
            foreach (var school in schoolList)
            {
                // Each school is given the site id passed in before it is saved, replacing
                // whatever site id it carried.
                school.SiteId = siteId;
                App.DB.SaveOrUpdate(school);

                if (progress != null)
                {
                    // The callback receives 1 for each saved school. A false reply stops the loop
                    // and returns null rather than a failed result, and the schools already saved
                    // stay in place.
                    var result = await progress.Invoke(1);
                    if (!result)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "SchoolBLL", "FeederSchool", "Save feeder school task terminated", "");
                        return null;
                    }
                }
            }

            return new CommonResult<bool>
            {
                IsSuccess = true,
                Data = true
            };
        }

        public bool HasFeederSchool(int siteId, int schoolId)
        {
            var schoolDAL = new SchoolDAL();
            var schools = schoolDAL.GetFeederSchool(siteId);
            if (schools.Where(x => x.Id == schoolId).Count() <= 0) return false;
            return true;
        }

        public IList<FeederSchoolModel> Get(int siteId)
        {
            var dal = new SchoolDAL();
            return dal.GetFeederSchool(siteId);
        }

        public FeederSchoolModel GetSingle(int schoolId, int siteId)
        {
            var dal = new SchoolDAL();
            return dal.GetFeederSchool(siteId).Where(x => x.Id == schoolId).FirstOrDefault();
        }

        public IList<ClassroomModel> GetClassroomList(IEnumerable<AttendanceModel> attendanceList, string action, int rollCallStatus)
        {
            if (attendanceList == null) return null;

            var preResult = attendanceList.GroupBy(x =>
            {
                // A null or empty classroom becomes "", so all children without a classroom fall
                // into one group per school.
                var classrom = string.IsNullOrEmpty(x.Child.Classroom) ? "" : x.Child.Classroom;
                return new { x.Child.SchoolId, x.Child.SchoolName, Classroom = classrom };
            });

            var result = preResult.Select(x => new ClassroomModel
            {
                SchoolId = x.Key.SchoolId,
                SchoolName = x.Key.SchoolName,
                Name = x.Key.Classroom,
                TotalCount = x.GroupBy(c => c.ChildId).Count(),
                AccountedCount = x.Where(c => c.RollCallStatus(action) > rollCallStatus).GroupBy(c => c.ChildId).Count()
            });
            return result.ToList();
        }
    }
}
