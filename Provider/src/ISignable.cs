/*
 * Carries the state of a signing step: action name, program type, child list, selected roll call
 * and contact, with callbacks for contact selection and for the children successfully signed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Provider
{
    public interface ISignable
    {
        string ActionName { get; set; }

        int ProgramTypeId { get; set; }

        ChildListModel ChildList { get; set; }

        RollCallViewModel SelectedRollCall { get; set; }

        ContactModel SelectedContact { get; set; }

        Task OnContactSelected();

        void OnSignatureSuccess(IList<ChildModel> signedChildren);
    }
}
