/*
 * Exposes a head count's name, program, description, time and totals for binding, and writes edits
 * to the text fields into the wrapped HeadCountModel. The counts are read from the model on every
 * access rather than cached.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Provider
{
    public class HeadCountViewModel: INotifyPropertyChanged
    {
        public HeadCountModel HeadCount { get; private set; }

        /// <summary>
        /// A blank model, so every property can be read before a real head count is supplied.
        /// </summary>
        public HeadCountViewModel()
        {
            HeadCount = new HeadCountModel();
        }

        public HeadCountViewModel(HeadCountModel hc)
        {
            HeadCount = hc;
        }

        public int Accounted
        {
            get { return HeadCount.AccountedCount; }
        }

        public int UnAccounted
        {
            // Derived rather than stored: with TotalCount 20 and AccountedCount 15 this returns 5.
            get { return TotalCount - Accounted; }
        }

        public string Name
        {
            get
            {
                return HeadCount.Name;
            }
            set
            {
                HeadCount.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string ProgramName
        {
            get
            {
                return HeadCount.ProgramName;
            }
            set
            {
                HeadCount.ProgramName = value;
                OnPropertyChanged("ProgramName");
            }
        }

        public string Description
        {
            get
            {
                return HeadCount.Description;
            }
            set
            {
                HeadCount.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public DateTime HeadCountOn
        {
            get
            {
                return HeadCount.HeadCountOn;
            }
        }

        public int TotalCount
        {
            get
            {
                return HeadCount.TotalCount;
            }
        }

        public int Id
        {
            get { return HeadCount.Id; }
        }

        public async Task<bool> ToggleAccounted(int siteId, HeadCountLineModel lineModel, bool toggle)
        {
            HeadCountLineBLL hclBLL = new HeadCountLineBLL();
            // Passes the opposite of toggle to SetAccounted and returns its result without storing
            // it here. HeadCountLineViewModel.ToggleAccounted passes its argument unchanged, so
            // callers must know which convention they are using.
            return await hclBLL.SetAccounted(siteId, lineModel, !toggle);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }


}
