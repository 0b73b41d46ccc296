/*
 * Holds one head count record for binding in a Xamarin.Forms UI. Setting Name, Description,
 * TotalCount, AccountedCount or ProgramName raises PropertyChanged, so bound views refresh, while
 * the other properties stay plain. The GetDB methods copy the data into HeadCount and
 * HeadCountLine objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Provider
{
    public class HeadCountModel : INotifyPropertyChanged
    {
        public string Guid { get; set; }
        public int Id { get; set; }
        public int SiteId { get; set; }
        public int TypeId { get; set; }
        string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        int totalCount;
        public int TotalCount
        {
            get
            {
                return this.totalCount;
            }
            set
            {
                // Notification fires on every assignment, even when the value is unchanged.
                this.totalCount = value;
                OnPropertyChanged("TotalCount");
            }
        }

        int accountedCount;
        public int AccountedCount
        {
            get
            {
                return this.accountedCount;
            }
            set
            {
                this.accountedCount = value;
                OnPropertyChanged("AccountedCount");
            }
        }

        public DateTime HeadCountOn { get; set; }
        public string HeadCountBy { get; set; }

        string programName;
        public string ProgramName
        {
            get { return programName; }
            set
            {
                programName = value;
                OnPropertyChanged("ProgramName");
            }
        }

        public string GroupName { get; set; }
        public string SessionName { get; set; }

        public bool IsDirty { get; set; }


        /// <summary>
        /// Left unset by this class, so it can be null until a caller fills it.
        /// </summary>
        public IList<HeadCountLineModel> HeadCountLines { get; set; }

        /// <summary>
        /// Worked out on each read and never announced through PropertyChanged, so a binding to it
        /// does not refresh when either count changes. For example, 10 total with 7 accounted gives
        /// 3, and 7 total with 10 accounted gives -3.
        /// </summary>
        public int UnAccountedCount { get { return this.TotalCount - AccountedCount; } }


        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// AccountedCount and HeadCountLines are not copied here; lines are converted separately
        /// through GetDBHeadCountLines.
        /// </summary>
        public HeadCount GetDBHeadCount()
        {
            
            return new HeadCount()
            {
                Id = this.Id,
                Guid = this.Guid,
                TypeId = this.TypeId,
                Name = this.Name,
                Description = this.Description,
                SiteId = this.SiteId,
                ProgramName = this.ProgramName,
                GroupName = this.GroupName,
                SessionName = this.SessionName,
                TotalCount = this.TotalCount,
                HeadCountBy = this.HeadCountBy,
                HeadCountOn = this.HeadCountOn,
                IsDirty = this.IsDirty
            };
        }

        public IList<HeadCountLine> GetDBHeadCountLines()
        {
            // Gives null, not an empty list, when no lines were set; otherwise it builds a new
            // list by calling GetDBHeadCountLine on each line in order.
            if(this.HeadCountLines!= null)
                return this.HeadCountLines.Select(x => x.GetDBHeadCountLine()).ToList();

            return null;
        }
    }
}
