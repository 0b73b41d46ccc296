/*
 * Builds the list of children a contact may sign in or out, and signs the selected ones with a
 * single signature. The constructor fills Signature from the contact and then builds
 * SelectableChildren with the current child preselected. The page toggles selections through
 * SelectChild, and SignAllSelectedChildren sends one sign-in or sign-out per selected child. Each
 * success marks its row IsSigned, so a repeated call after a partial failure resends only the rows
 * still unsigned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    public class SignInOutViewModel
    {
        #region Properties

        public SignatureModel Signature { get; set; }
        public IList<SelectableViewModel<ChildModel>> SelectableChildren { get; set; }
        public ChildListModel Children { get; set; }
        public ContactModel Contact { get; set; }
        public ChildModel CurrentChild { get; set; }
        public string ActionName { get; set; }
        public int ProgramTypeId { get; set; }

        #endregion


        #region Constructor

        public SignInOutViewModel(ChildModel currentChild, ChildListModel children, ContactModel contact, int programTypeId, string actionName)
        {
            Contact = contact;
            CurrentChild = currentChild;
            Children = children;
            ProgramTypeId = programTypeId;
            ActionName = actionName;
            // SignatureImage starts as the placeholder thumbnail and is replaced by the saved file
            // name in SignAllSelectedChildren.
            Signature = new SignatureModel
            {
                ContactId = contact.Id,
                ContactName = contact.DisplayName,
                ContactTypeId = contact.Type,
                SignatureImage = Constants.ResProfileThumbnail
            };

            // Must come after the assignments above, because it reads Children, Contact and
            // CurrentChild.
            LoadChildrenList();
        }

        #endregion

        #region Methods

        void LoadChildrenList()
        {
            var childBLL = new ChildBLL();
            // Narrows the children already in the list to those linked to this contact.
            var tempChildren = (childBLL.GetByContact(Children.Models.Select(x => x.Child).ToList(), Contact.Id));
            SelectableChildren = tempChildren.Select(x => new SelectableViewModel<ChildModel>
            {
                Model = x
            }).ToList();

            // When the contact is the logged-in user's own, the current child is added unless it is
            // already linked.
            if(Contact.Id == App.CurrentUser.ContactId && !SelectableChildren.Any(x => x.Model.Id == CurrentChild.Id))
            {
                SelectableChildren.Add(new SelectableViewModel<ChildModel>
                {
                    Model = CurrentChild
                });
            }
            else if (SelectableChildren == null || SelectableChildren.Count == 0)
            {
                // An empty result falls back to the children of the current child's parent. For
                // the user's own contact the branch above always runs first, so this fallback is
                // never used there.
                SelectableChildren = childBLL.GetByParent(Children.Models.Select(x => x.Child).ToList(), CurrentChild.ParentId)
                                            .Select(x => new SelectableViewModel<ChildModel>
                                            {
                                                Model = x
                                            }).ToList();
            }

            // Preselects the current child if it is in the list; if it is absent, nothing starts
            // selected.
            var selChild = SelectableChildren.Where(x => x.Model.Id == CurrentChild.Id).FirstOrDefault();
            if (selChild != null)
            {
                selChild.Selected = true;
            }
        }

        public void SelectChild(SelectableViewModel<ChildModel> child)
        {
            // Flips the selection; the overload below sets it outright.
            if (child.Selected)
            {
                child.Selected = false;
            }
            else
            {
                child.Selected = true;
            }
        }

        public void SelectChild(SelectableViewModel<ChildModel> child, bool selected)
        {
            child.Selected = selected;
        }

        public async Task<string> SignAllSelectedChildren(string signatureFilename)
        {
            Signature.SignatureImage = signatureFilename;
            var rbll = new RollCallBLL();
            // Rows already signed are skipped, so a retry never signs a child twice.
            var children = SelectableChildren.Where(x => x.Selected && !x.IsSigned).Select(c => c.Model);

            foreach (var child in children)
            {
                var isSigned = false;

                // Only the exact text "Sign In" signs in; any other action name signs out.
                if (ActionName == "Sign In")
                {
                    isSigned = await rbll.SignIn(ActionName, ProgramTypeId, (int)SignInOutMethodEnum.Signature, child, Signature);
                }
                else
                {
                    isSigned = await rbll.SignOut(ActionName, ProgramTypeId, (int)SignInOutMethodEnum.Signature, child, Signature);
                }

                if (isSigned)
                {
                    // Finds the row by child id to set its IsSigned flag.
                    var current = SelectableChildren.Where(x => x.Model.Id == child.Id).FirstOrDefault();
                    if (current != null) current.IsSigned = true;
                }
            }

            // Example: three children are selected, two succeed and one fails. The message names
            // only the failed child, and a further call retries just that one. An empty string
            // means every selected child is signed.
            var list = SelectableChildren.Where(x => x.Selected && !x.IsSigned).Select(x => x.Model).ToList();
            if (list.Count > 0)
            {
                var names = list.Select(x => x.DisplayName).ToList();
                var str = string.Join(",", names);

                return string.Format("Save signature for {0} failed please try again.", str);
            }
            return "";
        }

        public string GetOscarReview()
        {
            var parentBLL = new ParentBLL();
            // Uses the current site and the current child's parent, passing DataSource.Multiple
            // and a null last argument as they stand.
            return parentBLL.GetOscarReview(Settings.CurrentSiteId, CurrentChild.ParentId, (int)DataSource.Multiple, null);
        }

        public IList<ParentNoteModel> GetParentNote()
        {
            var parentBLL = new ParentBLL();
            // Notes are looked up for the current child's parent and this contact at the current
            // site.
            return parentBLL.GetParentNote(Settings.CurrentSiteId, CurrentChild.ParentId, Contact.Id);
        }

        #endregion
    }
}
