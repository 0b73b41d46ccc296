/*
 * Wraps one Contact and one ChildContact so a form can edit an authorized pickup person for a
 * child. Name and phone properties write through to Contact. Pickup, note and CYFs properties
 * write through to ChildContact. Relation fields are edited through RelationViewModel, which
 * shares the same ChildContact instance. The edited state then leaves in one of two shapes:
 * ToAuthorizedPickupDTO, which SendAuthorizedPickup posts as JSON, or ToContactModel. The
 * constructor has to build relationViewModel before ChildContact is assigned, because the
 * ChildContact setter writes into it.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
namespace Provider
{
    public class AuthorizedPickupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The name and phone wrappers dereference this object on every access, so replacing it
        /// changes what they return. The swap itself raises no change notification.
        /// </summary>
        public Contact Contact { get; set; }

        public int ParentId { get; set; }
        public int ChildId { get; set; }

        /// <summary>
        /// Holds the relation, other-relation and social worker edits. Because it shares the
        /// ChildContact assigned below, those edits reach the DTO and the ContactModel without
        /// being copied.
        /// </summary>
        private ChildRelationViewModel relationViewModel;
        private ChildContact childContact;

        /// <summary>
        /// Kept only in this view model; it is copied into the DTO but not into ContactModel.
        /// </summary>
        private bool isApplyToAll;

        public ChildRelationViewModel RelationViewModel
        {
            get { return relationViewModel; }
        }

        public ChildContact ChildContact
        {
            get { return childContact; }
            // Every new ChildContact is also pushed into relationViewModel, so relation edits and
            // the fields here change the same object. relationViewModel must exist before this
            // setter runs.
            set {
                childContact = value;
                relationViewModel.ChildContact = value;
                OnPropertyChanged("ChildContact");
            }
        }

        public string FirstName {
            get { return this.Contact.FirstName; }
            set { this.Contact.FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName {
            get { return this.Contact.LastName;}
            set { this.Contact.LastName = value;
                OnPropertyChanged("LastName");
            }
        }

        public string LandLine {
            get { return this.Contact.Landline;}
            set { this.Contact.Landline = value;
                OnPropertyChanged("LandLine");
            }
        }
        public string Mobile {
            get { return this.Contact.Mobile;}
            set { this.Contact.Mobile = value;
                OnPropertyChanged("Mobile");
            }
        }

        public string Office {
            get { return this.Contact.Office;}
            set { this.Contact.Office = value;
                OnPropertyChanged("Office");
            }
        }

        public bool? CanPickup {
            get { return true; }
            set { this.ChildContact.CanPickup = value;
                OnPropertyChanged("CanPickup");
            }
        }


        /// <summary>
        /// Stored in ChildContact.ActionOnAppear, so ToContactModel sends the same text under the
        /// name ActionOnAppear.
        /// </summary>
        public string Note
        {
            get { return this.ChildContact.ActionOnAppear;}
            set { this.ChildContact.ActionOnAppear = value;
                OnPropertyChanged("Note");
            }
        }

        public bool IsCYFs
        {
            get { return this.ChildContact.IsCYFs;}
            set { this.ChildContact.IsCYFs = value;
                OnPropertyChanged("IsCYFs");
            }
        }

        public string CYFsInfo
        {
            get { return this.ChildContact.CYFsInfo;}
            set { this.ChildContact.CYFsInfo = value;
                OnPropertyChanged("CYFsInfo");
            }
        }

        public bool IsApplyToAll
        {
            get { return isApplyToAll; }
            set { isApplyToAll = value; OnPropertyChanged("IsApplyToAll"); }
        }

        /// <summary>
        /// Flattens the view model into the upload shape. Name, phone, note and CYFs values are
        /// read through the wrapper properties. Custody, social worker and relation values are read
        /// straight from ChildContact, because this class has no wrappers for them and relation
        /// edits land there through RelationViewModel.
        /// </summary>
        public AuthorizedPickupDTO ToAuthorizedPickupDTO()
        {
            AuthorizedPickupDTO pickupDTO = new AuthorizedPickupDTO();

            pickupDTO.ParentId = this.ParentId;
            pickupDTO.ChildId = this.ChildId;

            pickupDTO.FirstName = this.FirstName;
            pickupDTO.LastName = this.LastName;

            pickupDTO.Landline = this.LandLine;
            pickupDTO.Mobile = this.Mobile;
            pickupDTO.Office = this.Office;

            pickupDTO.CanPickup = (bool) this.CanPickup;

            pickupDTO.Note = this.Note;
            pickupDTO.IsCYFs = this.IsCYFs;
            pickupDTO.CYFsInfo = this.CYFsInfo;
            pickupDTO.IsInCustody = this.ChildContact.IsInCustody;
            pickupDTO.CustodyInfo = this.ChildContact.CustodyInfo;

            pickupDTO.IsApplyToAll = this.IsApplyToAll;

            pickupDTO.SocialWorkerId = this.ChildContact.SocialWorkerId;
            pickupDTO.Relation = this.ChildContact.Relation;
            pickupDTO.OtherRelation = this.ChildContact.OtherRelation;


            return pickupDTO;
        }

        /// <summary>
        /// Fills the model from the stored Contact and ChildContact fields rather than the wrapper
        /// properties. It adds PhotoName, Type and IsActive, which the DTO lacks. The site id is
        /// whatever Settings holds at the moment of the call.
        /// </summary>
        public ContactModel ToContactModel()
        {
            return new ContactModel
            {
                SiteId = Settings.CurrentSiteId,
                FirstName = this.Contact.FirstName,
                LastName = this.Contact.LastName,
                PhotoName = this.Contact.PhotoName,
                Relation = this.ChildContact.Relation,
                OtherRelation = this.ChildContact.OtherRelation,
                Type = this.Contact.Type,
                CanPickup = this.ChildContact.CanPickup,
                ActionOnAppear = this.ChildContact.ActionOnAppear,
                Landline = this.Contact.Landline,
                Mobile = this.Contact.Mobile,
                Office = this.Contact.Office,
                IsActive = this.Contact.IsActive,
                IsCYFs = this.ChildContact.IsCYFs,
                CYFsInfo = this.ChildContact.CYFsInfo,
                IsInCustody = this.ChildContact.IsInCustody,
                CustodyInfo = this.ChildContact.CustodyInfo,
                SocialWorkerId = this.ChildContact.SocialWorkerId
            };
        }

        /// <summary>
        /// Order matters: relationViewModel is created first, because assigning ChildContact on the
        /// last line writes into it. It starts with a null ChildContact and receives the real
        /// instance from that setter.
        /// </summary>
        public AuthorizedPickupViewModel(int childId, int parentId)
        {
            this.ChildId = childId;
            this.ParentId = parentId;
            this.relationViewModel = new ChildRelationViewModel(this.ChildContact);
            this.Contact = new Contact();
            this.ChildContact = new ChildContact(){ ChildId = childId };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check lets setters run while nothing is subscribed, as happens when the
        /// constructor assigns ChildContact.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Builds the DTO, serializes it with Json.NET and posts it through a new HttpRequestClient
        /// on each call. The caller gets back whatever PostJsonRequest returns; no result handling
        /// is added here.
        /// </summary>
        public async Task<CommonResult<ContactDTO>> SendAuthorizedPickup(string url) {
            AuthorizedPickupDTO aucDto = this.ToAuthorizedPickupDTO();
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(aucDto);
            var request = new HttpRequestClient();
            return await request.PostJsonRequest<ContactDTO>(url, json);
        }
    }
}
