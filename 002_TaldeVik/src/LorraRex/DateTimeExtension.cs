/*
 * Extension methods that shift a DateTime by the device's current UTC offset and format a TimeSpan
 * as hh:mm:ss. The offset is read from the Android time zone through a Java calendar.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace LorraRex
{
	public static class DateTimeExtension
	{
		private static int cachedOffset;
		private static int MillisecondsOffset { get {
				// Zero means the offset is not yet computed, so a zone whose total offset is zero
				// is queried again on every call.
				if (cachedOffset == 0)
				{
					#region TIME-OFFSET-FIX
					AndroidJavaObject calendar = new AndroidJavaObject("java.util.GregorianCalendar");
					AndroidJavaObject timezone = calendar.Call<AndroidJavaObject>("getTimeZone");;
					cachedOffset = timezone.Call<int>("getRawOffset");
					// Adds the daylight-saving amount only when the current date falls in daylight
					// time. A raw 3600000 plus 3600000 gives 7200000 ms.
					if (timezone.Call<bool>("inDaylightTime", new AndroidJavaObject("java.util.Date")))
						cachedOffset += timezone.Call<int>("getDSTSavings");
					#endregion TIME-OFFSET-FIX
				}
				return cachedOffset;
			} }

		[DllImport("__Internal", EntryPoint = "CurrentTimeZoneOffset")]
		private static extern int CurrentTimeZoneOffset();

		public static DateTime FixTime(this DateTime time)
		{
			return time.AddMilliseconds(MillisecondsOffset);
		}

		public static DateTime? FixTime(this DateTime? time)
		{
			return time == null? (DateTime?)null: time.Value.FixTime();
		}

		public static string ToTimeString(this TimeSpan timeSpan)
		{
			// Uses only the Hours component, so whole days are dropped: 1.02:03:04 prints
			// 02:03:04.
			return $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
		}
	}
}
