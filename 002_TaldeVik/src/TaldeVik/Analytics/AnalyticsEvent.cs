/*
 * Carries an event name and separate string and numeric attribute maps that analytics services
 * read when sending. Adding keeps the first value, so a repeated name in the same map is ignored,
 * although one name may appear in both maps.
 */
using System.Collections.Generic;
using Amazon.CognitoIdentity;
using Zenject;
using UnityEngine;

namespace TaldeVik.Analytics
{
	/// <summary>
	/// Base class that everything inherits from.
	/// </summary>
	public class AnalyticsEvent
	{
		private string _name;

		private Dictionary<string, string> stringData;
		private Dictionary<string, double> numericData;

		public AnalyticsEvent(string name)
		{
			// A null name becomes empty, so Name is never null.
			_name = name ?? string.Empty;
			stringData = new Dictionary<string, string>();
			numericData = new Dictionary<string, double>();
		}

		public string Name { get { return _name; } }
		public Dictionary<string, string> StringData { get { return stringData; } }
		public Dictionary<string, double> NumericData { get { return numericData; } }

		public void AddData(string attributeName, double data)
		{
			if (!numericData.ContainsKey(attributeName))
				numericData.Add(attributeName, data);
		}

		public void AddData(string attributeName, string data)
		{
			if (!stringData.ContainsKey(attributeName))
				stringData.Add(attributeName, data);
		}

		public bool ContainsKey(string key)
		{
			return stringData.ContainsKey(key) || numericData.ContainsKey(key);
		}
	}
}
