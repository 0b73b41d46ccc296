/*
 * Shows a child's medical records and medical documents in two grouped sections, and opens a
 * document as a PDF when it is tapped. The hosting tab page calls LoadData on selection. After the
 * first call LoadData does nothing, because dataList.ItemsSource is no longer null. A tapped
 * document opens from local storage if it is there; otherwise it is downloaded, saved and then
 * opened.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Net;

namespace Provider
{
	public partial class ChildMedicalPage : ContentPage
	{
		ChildModel Child { get; set; }
		public ChildMedicalPage(ChildModel child)
		{
			InitializeComponent();

			Title = AppResources.headingChildMedical;
			Child = child;
		}

		public void LoadData()
		{
			// Because of this guard, the ItemTapped handler below is attached only once.
			if (dataList.ItemsSource == null)
			{
                var bll = new ChildBLL();
				var medicals = bll.GetMedicals(Child.Id, true);
				var docs = bll.GetMedicalDocuments(Child.Id, true);

				var groupList = new ObservableCollection<GroupViewModel<string>>();

				GroupViewModel<string> group = new GroupViewModel<string>()
				{
					LongName = AppResources.labelMedical,
					ShortName = ""
				};

				GroupViewModel<string> docGroup = new GroupViewModel<string>()
				{
					LongName = AppResources.labelMedicalDocument,
					ShortName = ""
				};

				if (medicals.Count > 0)
				{
                    foreach (var m in medicals)
					{
						group.Add(m);
					}
					groupList.Add(group);
				}


				if (docs.Count > 0)
				{
					foreach (var d in docs)
					{
						docGroup.Add(d);
					}

					groupList.Add(docGroup);
				}

				dataList.ItemsSource = groupList;

				// The list is hidden when the child has neither medical records nor documents.
				dataList.IsVisible = (groupList.Count > 0);

				dataList.ItemTapped += async (object sender, ItemTappedEventArgs e) =>
				{
					// Taps on medical records, as opposed to documents, are ignored.
					if (e.Item is ChildDocModel)
					{
						ChildDocModel doc = e.Item as ChildDocModel;

						var storage = MediaStorage.GetInstance(MediaStorage.Type.ChildDoc);

						var path = MediaStorage.GetLocalFilePath(MediaStorage.Type.ChildDoc, doc.FileName);
						// The local path is built before this check but is used only when the file
						// is already stored.
						if (storage.IsFileExist(doc.FileName))
						{
							await Navigation.PushAsync(new PdfViewerPage(doc.Name, path));
						}
						else
						{
						
                            var response = await HttpUtil.GetRemoteFile(String.Format(Constants.MediaChildMedicalRoot, doc.FileName));
							// On a non-OK response, or when saving returns an empty path, nothing
							// is opened and no message is shown.
							if (response.StatusCode == HttpStatusCode.OK)
							{
								var saveFile = await storage.SaveFile(response.Data, doc.FileName);
								if (!string.IsNullOrEmpty(saveFile))
								{
									var page = new PdfViewerPage(doc.Name, saveFile);
									await Navigation.PushAsync(page);
								}
							}
							
						}
					}
				};

			}
		}
	}
}
