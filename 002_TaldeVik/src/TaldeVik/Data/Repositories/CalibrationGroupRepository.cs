/*
 * Stores calibration groups in memory, keyed by the content id followed by the group Id, which the
 * builders set to the pov id. AddForContent overwrites any earlier group under the same key.
 * FindForContent emits the stored group, or completes empty when the key is absent.
 */
using System;
using System.Collections.Generic;
using TaldeVik.Data.Model;
using UniRx;
using UniRx.Diagnostics;
using Debug = UnityEngine.Debug;

namespace TaldeVik.Data.Repositories
{
	public class CalibrationGroupRepository : ICalibrationGroupRepository
	{
		private Dictionary<string, CalibrationGroup> calibrationGroups;

		public CalibrationGroupRepository()
		{
			calibrationGroups = new Dictionary<string, CalibrationGroup>();
		}
		
		public IObservable<CalibrationGroup> Find(ISpecification<CalibrationGroup> spec)
		{
			return Observable.Empty<CalibrationGroup>();
		}

		public void Add(CalibrationGroup item)
		{
		}

		public void Clear()
		{
			calibrationGroups.Clear();
		}

		public void AddForContent(CalibrationGroup item, string contentId)
		{
			calibrationGroups[contentId + item.Id] = item;
		}

		public IObservable<CalibrationGroup> FindForContent(string contentId, string contentVideoId)
		{
			var key = contentId + contentVideoId;
			return !calibrationGroups.ContainsKey(key) ? Observable.Empty<CalibrationGroup>() : Observable.Return(calibrationGroups[key]);
		}
	}

}
