/*
 * Exposes the relation part of a ChildContact for editing: Relation, OtherRelation and
 * SocialWorkerId read and write straight through to that object. DisplayRelationship builds a
 * display label from those three values.
 */
using System;
using System.ComponentModel;
namespace Provider
{
    public class ChildRelationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Every property getter and setter dereferences this, so it must be non-null before any of
        /// them is used. AuthorizedPickupViewModel first constructs this class with null and
        /// assigns the real instance afterwards.
        /// </summary>
        public ChildContact ChildContact { get; set; }
        public ChildRelationViewModel(ChildContact cc)
        {
            this.ChildContact = cc;
        }

        public string Relation
        {
            get
            {
                return this.ChildContact.Relation;
            }

            set
            {
                this.ChildContact.Relation = value;
                this.OnPropertyChange("Relation");
                // DisplayRelationship is computed from Relation, so bindings to it are told to
                // re-read.
                this.OnPropertyChange("DisplayRelationship");
            }
        }

        public string OtherRelation
        {
            get
            {
                return this.ChildContact.OtherRelation;
            }

            set
            {
                this.ChildContact.OtherRelation = value;
                this.OnPropertyChange("OtherRelation");
            }
        }

        public string SocialWorkerId
        {
            get
            {
                return this.ChildContact.SocialWorkerId;
            }

            set
            {
                this.ChildContact.SocialWorkerId = value;
                this.OnPropertyChange("SocialWorkerId");
            }
        }

        /// <summary>
        /// Example: when Relation equals RelationType.Other and OtherRelation is "Aunt", the result
        /// is the RelationType.GetValue text followed by " - Aunt". For the social worker type,
        /// SocialWorkerId is appended in the same way. Any other non-empty Relation gives the
        /// GetValue text alone, and an empty Relation gives "".
        /// </summary>
        public string DisplayRelationship
        {
            get
            {
                string displayText = string.Empty;
                if (!string.IsNullOrEmpty(Relation))
                {
                    displayText = RelationType.GetValue(Relation);
                }
                if (!string.IsNullOrEmpty(Relation) &&
                    RelationType.Other.Equals(Relation))
                {
                    return string.Format("{0} - {1}",displayText, OtherRelation);
                }
                else if (!string.IsNullOrEmpty(Relation) &&
                         RelationType.SocialWorker.Equals(Relation))
                {
                    return string.Format("{0} - {1}",displayText,SocialWorkerId);
                }
                else if (!string.IsNullOrEmpty(Relation))
                {
                    return displayText;
                }
                return "";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,new PropertyChangedEventArgs(propertyName));
            }
        }

    }

}
