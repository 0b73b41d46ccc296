/*
 * Defines SMS notification kinds and recipient levels, and maps them to type labels and templates
 * from Constants and to localised level names from AppResources.
 */
using System;
namespace Provider
{
	public static class SmsNotification
	{
		public enum Type
		{
			NotifyArrive,
			NotifyPickup,
			NotifyEmergency
		}
		/// <summary>
		/// Explicit values 0, 10 and 20; any other value gets an empty name from
		/// GetContactReceiveLevelName.
		/// </summary>
		public enum Level
		{
			ParentAndGuardianOne = 0,
			ParentAndGuardianOneAndTwo = 10,
			ParentAndGuardianAndEmergency = 20
		}
		public static string GetContactReceiveLevelName(Level level)
		{
			switch (level)
			{
				case Level.ParentAndGuardianOne:
					return AppResources.SMSReceiveLevel_ParentAndGuardian1;
				case Level.ParentAndGuardianOneAndTwo:
					return AppResources.SMSReceiveLevel_ParentAndGuardian1And2;
				case Level.ParentAndGuardianAndEmergency:
					return AppResources.SMSReceiveLevel_ParentAndGuardianAndEmergency;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// GetMessageType and GetMessageTemplate switch on the same three kinds. A new kind needs a
		/// case in both, or it gets an empty label and an empty template.
		/// </summary>
		public static string GetMessageType(Type notificationType)
		{
			switch (notificationType)
			{
				case Type.NotifyArrive:
					return Constants.SmsNotiNotArriveType;
				case Type.NotifyPickup:
					return Constants.SmsNotiPickupType;
				case Type.NotifyEmergency:
					return Constants.SmsNotiEmergency;
				default:
					return "";
			}
		}

		public static string GetMessageTemplate(Type notificationType)
		{
			switch (notificationType)
			{
				case Type.NotifyArrive:
					return Constants.SmsNotiNotArriveMessageTemplate;
				case Type.NotifyPickup:
					return Constants.SmsNotiNotPickupMessageTemplate;
				case Type.NotifyEmergency:
					return Constants.SmsNotiEmergencyTemplate;
				default:
					return "";
			}
		}
	}
}
