/*
 * Read-only projection of a ChildModel for a child summary screen. Most properties format fields
 * of the model into display strings. HasNote and Note read the attendance list, and Note first
 * groups attendances by program through AttendanceBLL. Everything is computed on each read, and
 * the class raises no change notifications, so it only reflects the model as it stood when bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
namespace Provider
{
    public class ChildSummaryViewModel
    {

        public IList<ProgramModel> ProgramModelList;
        public IList<AttendanceModel> AttendanceModelList;

        public ChildSummaryViewModel(ChildModel child, IList<ProgramModel> programs,
                                     IList<AttendanceModel> attendances)
        {
            this.ProgramModelList = programs;
            this.ChildModel = child;
            this.AttendanceModelList = attendances;
        }

        public ChildModel ChildModel
        {
            get;
            set;
        }

        public string Name { get{ return ChildModel.DisplayName;}}

        public Xamarin.Forms.ImageSource Source { get{ return ChildModel.Source;}}

        public bool? HasUnauthorizedPickup {get{ return ChildModel.HasUnauthorized;}}

        /// <summary>
        /// The two parts are joined with two spaces. When Age or Classroom is empty, its format
        /// still appears, with an empty value.
        /// </summary>
        public string AgeAndClassroom
        {
            get
            {
                return String.Format(AppResources.formatAge, this.Age) + "  " +
                                      string.Format(AppResources.formatClassroom,this.Classroom);
            }
        }

        /// <summary>
        /// A missing age shows as an empty string.
        /// </summary>
        public string Age { 
            get {
                if (this.ChildModel.Age == null){
                    return "";
                }
                return this.ChildModel.Age.Value.ToString();
            }
        }

        public string Medical { get { return this.ChildModel.Medical; } }

        public string Classroom { 
            get {
                return ChildModel.Classroom;
            }
        }

        public bool HasClass { get {
                return !string.IsNullOrEmpty(this.Classroom); }
        }

        /// <summary>
        /// Only flags that are true add an entry, and null counts as false. Example: vegetarian
        /// true, gluten-free null and Instruction "No nuts" give the vegetarian resource text then
        /// ",No nuts", with no space after the comma.
        /// </summary>
        public string Dietary
        {
            get {
                List<string> dietaries = new List<string>();
                if (ChildModel.IsVegetarian != null) {
                    if (this.ChildModel.IsVegetarian.Value){
                        dietaries.Add(AppResources.dietaryVegetarian);
                    }  
                }
                if (ChildModel.IsGlutenFree != null){
                   if (this.ChildModel.IsGlutenFree.Value){
                       dietaries.Add(AppResources.dietaryGlutenFree);
                   } 
                }
                if (!string.IsNullOrWhiteSpace(ChildModel.Instruction)){
                    dietaries.Add(ChildModel.Instruction);
                }
                return string.Join(",",dietaries);
            }
        }

        public string Swimming
        {
            get {
                return ChildModel.SwimmingCompetency;
            }
        }



        /// <summary>
        /// True when at least one attendance record has a non-empty Description.
        /// </summary>
        public bool HasNote { 
            get {
                
                int noteCount = AttendanceModelList.Where(x => !String.IsNullOrEmpty(x.Description)).Count();
                return noteCount > 0;
            }
        }

        /// <summary>
        /// Each true flag appends " X, " to the label. Example: with only the immunized flag true,
        /// the text is "Label:  Immunized, " and TrimEnd strips the trailing comma and space. With
        /// no flag true, "Label: " trims down to "Label:".
        /// </summary>
        public string OtherInfo
        {
            get
            {
                string infos = string.Format("{0}: ", AppResources.OtherInformation);
                if (ChildModel.IsImmunized != null)
                {
                    if (ChildModel.IsImmunized.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos, AppResources.Immunized);
                    }
                }
                if (ChildModel.IsTetanusImmunised != null)
                {
                    if (ChildModel.IsTetanusImmunised.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos, AppResources.TetanusImmunized);
                    }
                }
                if (ChildModel.WearsGlasses != null)
                {
                    if (ChildModel.WearsGlasses.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos, AppResources.WearGlasses);
                    }
                }
                if (ChildModel.HearingAid != null)
                {
                    if (ChildModel.HearingAid.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos, AppResources.HearingAids);
                    }
                }
                if (ChildModel.IsUseEpiPen != null)
                {
                    if (ChildModel.IsUseEpiPen.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos, AppResources.UseEziPen);
                    }
                }
                if (ChildModel.IsUseInhaler != null)
                {
                    if (ChildModel.IsUseInhaler.Value)
                    {
                        infos = string.Format("{0} {1}, ", infos,AppResources.UseInhaler);
                    }
                }

                return infos.TrimEnd(new char[] { ',', ' ' });
            }
        }

        /// <summary>
        /// Sections are built per program group. A group's section is the group's LongName line
        /// followed by "Name: Note" for each session, and it is kept only if at least one of those
        /// sessions has a note. When no group has a note, the result is "" rather than a bare
        /// heading.
        /// </summary>
        public string Note
        {
            get {
                AttendanceBLL bll = new AttendanceBLL();
                var list = bll.GetChildSessionSummary(ProgramModelList,AttendanceModelList);
                string fullNote = string.Empty;

                foreach(var groupProgram in list) {
                    string childnote = string.Empty;
                    string longnote = string.Format("{0} \n",groupProgram.LongName);
                    foreach (ChildSessionSummaryViewModel attendanceResult in groupProgram) {
                        childnote += attendanceResult.Note;
                        longnote += string.Format("{0}: {1}", attendanceResult.Name, attendanceResult.Note);
                    }
                    if (!string.IsNullOrEmpty(childnote)) {
                        fullNote += string.Format("{0} \n",longnote);
                    }

                }
                if (!string.IsNullOrEmpty(fullNote)) {
                    return string.Format("Attendance Notes: \n{0}",fullNote);
                }
                return string.Empty;
            }
        }

    }
}
