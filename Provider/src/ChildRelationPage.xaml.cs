/*
 * Lets the user pick how a contact relates to a child and shows a tick image on the chosen
 * relation. Choosing social worker or other also reveals a text field for a social-worker ID or a
 * description. The constructor seeds the choice from the view model, and each tap goes through
 * SelectRelation. OnDoneCommand then writes the choice and its text back to the view model and
 * pops the page.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChildRelationPage : ContentPage, ILockable
	{
		private ChildRelationViewModel model;
		/// <summary>
		/// Holds the current choice: SelectRelation sets it and OnDoneCommand reads it.
		/// </summary>
		private string relationType;
		private string socialWorker;
		private string other;

		public bool IsLockAllowed => true;

		public ChildRelationPage(ChildRelationViewModel relationViewModel)
		{
			InitializeComponent();
			this.model = relationViewModel;
			this.Title = AppResources.headingChildRelationship;
			// A null relation becomes an empty string, which SelectRelation shows with every
			// option unticked.
			relationType = relationViewModel.Relation == null ? "" : relationViewModel.Relation;
			SelectRelation(relationType);
			if (relationType != null)
			{
				if (relationType.Equals(RelationType.SocialWorker))
				{
					socialWorker = relationViewModel.SocialWorkerId;
				}
				else if (relationType.Equals(RelationType.Other))
				{
					other = relationViewModel.OtherRelation;
				}
				// Only the field that matches the saved relation gets a value; the other field is
				// given null.
				this.txtSocial.Text = socialWorker;
				this.txtOther.Text = other;
			}
		}

		public ICommand OnSelectedRelationCommand
		{
			get
			{
				return new Command((relation) =>
				{
					SelectRelation(relation as string);
				});
			}
		}

		public ICommand OnDoneCommand
		{
			get
			{
				return new Command(async () =>
				{
					if (relationType.Equals(RelationType.SocialWorker))
					{
						model.SocialWorkerId = txtSocial.Text;
					}
					else if (relationType.Equals(RelationType.Other))
					{
						model.OtherRelation = txtOther.Text;
					}
					else
					{
						// For any relation other than social worker or other, both extra fields
						// are cleared, so text from an earlier choice is not kept on the model.
						model.SocialWorkerId = "";
						model.OtherRelation = "";
					}
					model.Relation = relationType;
					await Navigation.PopAsync();
				});
			}
		}

		private void SelectRelation(string relation)
		{
			relationType = relation;
			// Empty input and any value that matches no known relation both hide every tick and
			// both text layouts.
			if (String.IsNullOrEmpty(relation))
			{
				UpdateView(false, false, false, false, false, false, false);
				return;
			}
			if (relation.Equals(RelationType.Parent))
			{
				UpdateView(true, false, false, false, false, false, false);
				return;
			}
			if (relation.Equals(RelationType.NonParent))
			{
				UpdateView(false, true, false, false, false, false, false);
				return;
			}
			if (relation.Equals(RelationType.Family))
			{
				UpdateView(false, false, true, false, false, false, false);
				return;
			}
			if (relation.Equals(RelationType.GrandParent))
			{
				UpdateView(false, false, false, true, false, false, false);
				return;
			}
			if (relation.Equals(RelationType.Friend))
			{
				UpdateView(false, false, false, false, true, false, false);
				return;
			}
			if (relation.Equals(RelationType.SocialWorker))
			{
				UpdateView(false, false, false, false, false, true, false);
				return;
			}
			if (relation.Equals(RelationType.Other))
			{
				UpdateView(false, false, false, false, false, false, true);
				return;
			}
			UpdateView(false, false, false, false, false, false, false);
		}

		private void UpdateView(bool parent, bool nonParent, bool family, bool grandParent, bool friend, bool socialWorker, bool other)
		{
			this.imgOther.IsVisible = other;
			this.imgFamily.IsVisible = family;
			this.imgFriend.IsVisible = friend;
			this.imgGrandParent.IsVisible = grandParent;
			this.imgNonParent.IsVisible = nonParent;
			this.imgParent.IsVisible = parent;
			this.imgSocialWorker.IsVisible = socialWorker;
			// The social-worker and other text layouts follow their tick images, so each field
			// shows only while its relation is chosen.
			this.socialLayout.IsVisible = socialWorker;
			this.otherLayout.IsVisible = other;
		}
	}
}
