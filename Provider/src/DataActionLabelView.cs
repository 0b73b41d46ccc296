/*
 * A Label that carries an action target string and a kind of action as two-way bindable
 * properties, defaulting to null content and None.
 */
using Xamarin.Forms;
using System;
using System.IO;

namespace Provider
{
	public class DataActionLabelView : Label
	{
		public string ActionContent
		{
			set => this.SetValue(ActionContentProperty, value);
			get => (string)this.GetValue(ActionContentProperty);
		}

		public enum DataActionType
		{
			HyperLink,
			PhoneNumber,
			Email,
			None
		}

		public DataActionType Type
		{
			get => (DataActionType)this.GetValue(TypeProperty);

			set
			{
				this.SetValue(TypeProperty, value);
				OnPropertyChanged("Type");
			}
		}

		/// <summary>
		/// BindingMode.TwoWay makes bindings to this property two-way unless a binding specifies
		/// otherwise.
		/// </summary>
		public static readonly BindableProperty ActionContentProperty =
			BindableProperty.Create(nameof(ActionContent), typeof(string), typeof(string), null, BindingMode.TwoWay);

		public static readonly BindableProperty TypeProperty =
			BindableProperty.Create(nameof(Type), typeof(DataActionType), typeof(DataActionType), DataActionType.None, BindingMode.TwoWay);
	}
}
