/*
 * Chooses among five templates by testing the item's type in a fixed order. The first match wins,
 * so a type passing two checks gets the earlier template.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
    public class ModelDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OscarTemplate { get; set; }
        public DataTemplate NoteTemplate { get; set; }
        public DataTemplate ChildTemplate { get; set; }
        public DataTemplate MedicalTemplate { get; set; }
        public DataTemplate ChildDocTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(Object item, BindableObject container)
        {
            
                if(item is ChildDocModel)
                {
                    return ChildDocTemplate;
                }

                if(item is ChildMedicalModel)
                {
                    return MedicalTemplate;
                }

                // Only selectable wrappers of ChildModel match here. A bare ChildModel, or a
                // wrapper of another type, falls through.
                if(item is SelectableViewModel<ChildModel>)
                {
                    return ChildTemplate;
                }
                if (item is ParentNoteModel)
                {
                    return NoteTemplate;
                }

                // Plain string items get OscarTemplate.
                if(item is string)
                {
                    return OscarTemplate;
                }
            // Unmatched items, and null, get no template.
            return null;
        }
    }
}
