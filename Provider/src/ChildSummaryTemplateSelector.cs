/*
 * Picks a cell template by each item's runtime type. Profile and Notes wrap a
 * ChildSummaryViewModel, and ChildSessionSummaryViewModel items are matched directly; each of the
 * three maps to a template property that the caller sets.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
	public class ChildSummaryTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ProfileTemplate { get; set; }
		public DataTemplate SummaryTemplate { get; set; }
    public DataTemplate ChildNoteTemplate { get; set; }

		public class Profile
		{
			public ChildSummaryViewModel Model { get; set; }

			public Profile(ChildSummaryViewModel model)
			{
				Model = model;
			}
		}

		public class Notes
		{
			ChildSummaryViewModel model;
			public Notes(ChildSummaryViewModel model)
			{
					this.model = model;
			}
		}

		protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
		{

			if (item is Profile)
			{
				return ProfileTemplate;
			}
			if (item is ChildSessionSummaryViewModel)
			{
				return SummaryTemplate;
			}
			if(item is Notes)
			{
					return ChildNoteTemplate;
			}
			// Any other type gets no template, and so does null, because `is` is false for null.
			return null;
		}
	}
}
