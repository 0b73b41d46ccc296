using System.Collections.Generic;

namespace Provider
{
    /// <summary>
    /// A child on the SMS page with the parent and the other contacts a message can go to.
    /// </summary>
    public class SmsContactViewModel
    {
        public SmsContactViewModel(ChildModel child, ParentModel parent, IList<ContactModel> contacts)
        {
            ChildName = child.DisplayName;
            ParentName = parent?.DisplayName;
            ParentMobile = parent?.Mobile;
            Contacts = contacts;
        }

        public string ChildName { get; }
        public string ParentName { get; }
        public string ParentMobile { get; }
        public IList<ContactModel> Contacts { get; }
    }
}
