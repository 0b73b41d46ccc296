/*
 * Translates stored relation names into localised labels from AppResources.
 */
using System;
namespace Provider
{
	public class RelationType
	{
		#region public fields
		public static readonly string Parent = "Parent";
		public static readonly string NonParent = "Non-Parent Guardian";
		public static readonly string Family = "Family Member";
		public static readonly string GrandParent = "GrandParent";
		public static readonly string Friend = "Friend";
		public static readonly string SocialWorker = "Social Worker";
		public static readonly string Other = "Other";

		#endregion public fields

		#region public methods
		/// <summary>
		/// Comparisons are exact and case-sensitive, so "parent" matches nothing and yields an
		/// empty string. relationType must not be null, because Equals is called on it.
		/// </summary>
		public static string GetValue(string relationType)
		{
			if (relationType.Equals(Parent))
				return AppResources.relationParent;
			if (relationType.Equals(NonParent))
				return AppResources.relationNonParent;
			if (relationType.Equals(Family))
				return AppResources.relationFamily;
			if (relationType.Equals(GrandParent))
				return AppResources.relationGrandparent;
			if (relationType.Equals(Friend))
				return AppResources.relationFriend;
			if (relationType.Equals(SocialWorker))
				return AppResources.relationSocialWorker;
			if (relationType.Equals(Other))
				return AppResources.relationOther;

			return "";
		}
		#endregion public methods
	}
}
