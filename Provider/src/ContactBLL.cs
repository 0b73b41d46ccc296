/*
 * Saves a site's contacts to App.DB one at a time, first fetching each missing profile photo into
 * local storage or queuing it for later. It also builds in-memory contact lists for a child's
 * pickup and for SMS recipients from ParentBLL, ParentDAL and ContactDAL data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Provider
{
	public class ContactBLL : BaseBLL
	{
		/// <summary>
		/// When false, Save queues missing photos in MediaQueueBLL instead of downloading them.
		/// </summary>
		private bool isAllowMediaDownload = true;

		public ContactBLL()
		{

		}

		public ContactBLL(bool allowMediaDownload)
		{
			this.isAllowMediaDownload = allowMediaDownload;
		}

		/// <summary>
		/// Returns a result with IsSuccess and Data set to true, or null as soon as the progress
		/// callback, called with 1 after each contact, returns false. Contacts saved before that
		/// point stay saved.
		/// </summary>
		public async Task<CommonResult<bool>> Save(int siteId, IList<Contact> contactList, Func<int, Task<bool>> progress = null)
		{
			var type = MediaStorage.Type.ContactProfile;
			var result = new CommonResult<bool> { IsSuccess = true, Data = true };
			var storage = MediaStorage.GetInstance(type);

			foreach (var contact in contactList)
			{
				// save the new image if there's new image that is not exist in local media folder
				if (contact.PhotoName != null)
				{

					// save image queue
					var queue = new MediaQueueBLL();

					// A photo already in local storage is neither fetched nor queued.
					if (!storage.IsFileExist(contact.PhotoName))
					{
						if (this.isAllowMediaDownload)
						{
							// download the image
							var mediaResponse = await HttpUtil.GetRemoteFile(string.Format(Constants.MediaRoot, contact.PhotoName));
							// A 404 clears PhotoName before the contact is saved. Any other status
							// goes on to write the response data, and if SaveFile hands back an
							// empty path, a warning is logged and the file is queued.
							if (mediaResponse.StatusCode != HttpStatusCode.NotFound)
							{
								if (String.IsNullOrEmpty(await storage.SaveFile(mediaResponse.Data, contact.PhotoName)) && !String.IsNullOrEmpty(contact.PhotoName))
								{
									AppLogger.Instance.AddLog(AppLogLevel.Warning, "ContactBLL", "Save", string.Format("Unable to save contact image (Id: {0})", contact.Id));
									queue.SaveData(type, new MediaQueueData { SiteId = siteId, FileName = contact.PhotoName });
								}
							}
							else if (mediaResponse.StatusCode == HttpStatusCode.NotFound)
							{
								contact.PhotoName = null;
							}
						}
						else
						{
							queue.SaveData(type, new MediaQueueData { SiteId = siteId, FileName = contact.PhotoName });
						}
					}
				}

				// SiteId is set on every contact, whatever happened with its photo.
				contact.SiteId = siteId;
				App.DB.SaveOrUpdate(contact);

				if (progress != null)
				{
					if (!await progress(1))
					{
						// set the flag to false  to terminate progress
						AppLogger.Instance.AddLog(AppLogLevel.Warning, "ContactBLL", "Save", "save contact task terminated.");
						return null;
					}
				}
			}

			return result;


		}

		/// <summary>
		/// The list starts with the parent when one is found, then the child's contacts, and ends
		/// with the current user as a Staff entry with an empty mobile, so it is never empty.
		/// </summary>
		public IList<ContactModel> GetAuthorisedPickup(ChildModel model, bool? isActive = null)
		{
			var parentBLL = new ParentBLL();
			var contactDAL = new ContactDAL(App.DB);

			// Get list of contacts
			var parent = parentBLL.Get(model.ParentId, null, null, isActive).FirstOrDefault();
			var contactList = contactDAL.GetAllContactByChildren(new List<int> { model.Id }, null, 1, isActive);

			// We create empty arraylist if doesn't exist, because JsonConvert will complains
			if (contactList.Count() == 0)
				contactList = new List<ContactModel>();

			// Create primary contact
			if (parent != null)
				contactList.Insert(0, new ContactModel
				{
					Id = parent.ContactId,
					FirstName = parent.FirstName,
					LastName = parent.LastName,
					PhotoName = parent.PhotoName,
					Mobile = parent.Mobile,
					Type = (int)ContactTypeEnum.Parent
				});

			// Create staff contact
			// Note: the staff account may be not in contact table because it is created by administrator
			contactList.Add(new ContactModel
			{
				Id = App.CurrentUser.ContactId,
				FirstName = App.CurrentUser.FirstName,
				LastName = App.CurrentUser.LastName,
				Mobile = String.Empty,
				Type = (int)ContactTypeEnum.Staff
			});

			return contactList;
		}

		/// <summary>
		/// Loads all parents and contacts for the children in two batch calls, then pairs them per
		/// child in input order. Each child gets its parent, or null, and only the pickup,
		/// emergency or secondary-parent contacts whose CanPickup is true.
		/// </summary>
		public IList<SmsContactViewModel> GetSmsContact(IList<ChildModel> model)
		{
			var contactDAL = new ContactDAL(App.DB);
			var allParents = new ParentDAL().GetParents(model.Select(x => x.ParentId), true);
			var allContacts = contactDAL.GetAllContactByChildren(model.Select(x => x.Id), null, null, true);
			// Pair children data and contact data
			return model.Select(child =>
			{
				return new SmsContactViewModel(child, allParents.Where(parent => parent.Id == child.ParentId).FirstOrDefault(),
											   allContacts.Where(y => y.ChildId == child.Id && (y.ContactType.Equals(ContactType.AuthorisedPickup)
																								|| y.ContactType.Equals(ContactType.EmergencyContact)
																								|| y.ContactType.Equals(ContactType.SecondaryParent))
																	&& y.CanPickup.HasValue && y.CanPickup.Value).ToList());
			}).ToList();
		}
	}
}
