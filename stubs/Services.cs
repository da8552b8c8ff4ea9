// Plain stand-ins of two outside services, Unity Analytics and the Chartboost ad SDK: each call is
// written as one line to standard error with its data, and nothing is sent anywhere.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum Gender
	{
		Male,
		Female,
		Unknown
	}

	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> data = new List<string>();
			foreach (KeyValuePair<string, object> pair in eventData)
			{
				data.Add(pair.Key + "=" + pair.Value);
			}
			Console.Error.WriteLine("Analytics.CustomEvent " + customEventName + " {" + string.Join(", ", data) + "}");
		}

		public static void SetUserGender(Gender gender)
		{
			Console.Error.WriteLine("Analytics.SetUserGender " + gender);
		}

		public static void SetUserBirthYear(int birthYear)
		{
			Console.Error.WriteLine("Analytics.SetUserBirthYear " + birthYear);
		}
	}
}

namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();

		public override string ToString()
		{
			return "Default";
		}
	}

	public static class Chartboost
	{
		public static void setShouldPauseClickForConfirmation(bool shouldPause)
		{
			Console.Error.WriteLine("Chartboost.setShouldPauseClickForConfirmation " + shouldPause);
		}

		// No ad is shown: the line is all there is.
		public static void showInterstitial(CBLocation location)
		{
			Console.Error.WriteLine("Chartboost.showInterstitial " + location);
		}
	}
}
