/*
 * Lists a child's custody documents and opens the tapped one in a PdfViewerPage. It uses the local
 * copy when one exists; otherwise it downloads the file, saves it and opens the saved copy.
 */
using System;
using System.Collections.Generic;

using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustodyDocsPage : ContentPage, ILockable
    {
        public bool IsLockAllowed => true;
        public CustodyDocsPage(IList<ChildContactDocModel> model)
        {
            InitializeComponent();
            docListView.ItemsSource = model;
        }

        private async void Document_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var documentModel = e.SelectedItem as ChildContactDocModel;
            if (documentModel == null) return;
            // Cleared so that the same document opens again on the next tap.
            docListView.SelectedItem = null;
            var storage = MediaStorage.GetInstance(MediaStorage.Type.ChildContactDoc);
            // Local files are looked up by FileName, while the viewer's title is the document's
            // Name.
            if (storage.IsFileExist(documentModel.FileName))
            {
                var filePath = MediaStorage.GetLocalFilePath(MediaStorage.Type.ChildContactDoc, documentModel.FileName);
                var page = new PdfViewerPage(documentModel.Name, filePath);
                await Navigation.PushAsync(page);
            }
            else
            {
                // The download URL comes from filling the custody media root format with the file
                // name.
                var response = await HttpUtil.GetRemoteFile(String.Format(Constants.MediaCustodyRoot, documentModel.FileName));
                // Any status other than OK, or an empty path from SaveFile, ends the tap with
                // nothing opened.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var filePath = await storage.SaveFile(response.Data, documentModel.FileName);
                    if (!String.IsNullOrEmpty(filePath))
                    {
                        var docPage = new PdfViewerPage(documentModel.Name, filePath);
                        await Navigation.PushAsync(docPage);
                    }
                }
            }
        }
    }
}
