/*
 * Holds one page of a paged JSON response, with the item count, the next and previous page links
 * and this page's results, parsed with Json.NET.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace TaldeVik.Data
{
		public class Page<T>
		{
			public int count;
			public string next;
			public string previous;
			public List<T> results;
			
			
			public static Page<T> FromJson(string json) => JsonConvert.DeserializeObject<Page<T>>(json);

		}
}
