/*
 * Holds the attribute-name constants that analytics code uses as keys when it adds data to events,
 * so every sender spells a given attribute the same way. Each constant's value is the name sent to
 * the backend, and it does not always match the field name; for example, GameId sends GameID and
 * GenericNumericValue sends GenericMetricValue.
 */
using UnityEngine;

namespace TaldeVik.Analytics
{
	public static class Attribute
	{
		public const string Platform = "Platform";
		public const string GameId = "GameID";
		public const string IsGameLive = "IsGameLive";
		public const string PovId = "PovID";
		public const string RoomType = "RoomType";
		public const string RoomId = "RoomId";
		public const string TimeSpent = "TimeSpent";
		public const string SceneId = "SceneID";
		public const string AuthStatus = "AuthStatus";
		public const string ProductName = "ProductName";
		/// <summary>
		/// Obsolete names still compile but give a warning; new code uses Context instead.
		/// </summary>
		[System.Obsolete("Use Context instead")]
		public const string MethodOfExit = "MethodOfExit";
		[System.Obsolete("Use Context instead")]
		public const string MethodOfEntry = "MethodOfEntry";
		public const string VideoSeconds = "VideoSeconds";
		public const string VodID = "VodID";
		public const string CameraID = "CameraID";
		public const string VodType = "VODType";
		public const string CategoryId = "CategoryId";
		public const string Context = "Context";
		public const string CustomizationType = "CustomizationType";
		public const string CustomizationName = "CustomizationName";
		public const string EventGroupHash = "EventGroupHash";
		public const string NumberOfUsers = "NumberOfUsers";
		public const string NumberOfFriends = "NumberOfFriends";
		public const string LifetimeID = "LifetimeID";
		public const string FocusID = "FocusID";
		public const string targetUserID = "TargetUserID";
		public const string targetGameID = "TargetGameID";
		public const string targetRoomID = "TargetRoomID";
		public const string NavIndex = "NavIndex";
		public const string GenericNumericValue = "GenericMetricValue";
		public const string GenericStringValue = "GenericStringValue";

		public const string HeadphonesConnected = "HeadphonesConnected";
		public const string DetailDeviceModel = "DetailDeviceModel";
		public const string TabName = "TabName";
		public const string PageNumber = "PageNumber";

		/// <summary>
		/// Turns an object into a JSON string so structured data fits into one string attribute;
		/// JsonUtility writes only the fields it can serialize.
		/// </summary>
		public static string GenerateGenericString(object obj)
		{
			return JsonUtility.ToJson(obj);
		}

	}
}
