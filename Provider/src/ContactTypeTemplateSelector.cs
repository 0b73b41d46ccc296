/*
 * Maps contact rows to one of four templates. A ParentModel always gets the primary template. A
 * ContactModel is first checked for an explicit refusal to pick up and then by its ContactType.
 * Every other item yields null.
 */
using System;
using Xamarin.Forms;
using Provider;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Provider.Version1;

namespace Provider
{
	public class ContactTypeTemplateSelector : DataTemplateSelector
	{
		public DataTemplate PrimaryTemplate { get; set; }
		public DataTemplate AuthorizedTemplate { get; set; }
		public DataTemplate EmergencyTemplate { get; set; }
		public DataTemplate UnauthorizedTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {

            switch (item)
            {
                case ParentModel _:
                    return PrimaryTemplate;
                case ContactModel model:
                {
                    // An explicit false overrides the contact type: an emergency contact with
                    // CanPickup false gets the unauthorized template. A null CanPickup falls
                    // through to the type checks.
                    if (model.CanPickup.HasValue && !model.CanPickup.Value)
                    {
                        return UnauthorizedTemplate;
                    }
                    // A secondary parent shares the primary parent's template.
                    if (model.ContactType == ContactType.SecondaryParent)
                    {
                        return PrimaryTemplate;
                    }

                    if (model.ContactType == ContactType.EmergencyContact)
                    {
                        return EmergencyTemplate;
                    }

                    if (model.ContactType == ContactType.AuthorisedPickup)
                    {
                        return AuthorizedTemplate;
                    }

                    if (model.ContactType == ContactType.NonAuthorisedPickup)
                    {
                        return UnauthorizedTemplate;
                    }

                    // A ContactModel whose type matches none of the checks leaves the switch and
                    // reaches the final null return.
                    break;
                  }
                default:
                    return null;
            }
			return null;
		}
	}
}
