/*
 * The screen calibrations of each content video; implemented by CalibrationGroupRepository.
 */
using System;
using TaldeVik.Data.Model;

namespace TaldeVik.Data.Repositories
{
	public interface ICalibrationGroupRepository : IRepository<CalibrationGroup>
	{
		void AddForContent(CalibrationGroup item, string contentId);
		IObservable<CalibrationGroup> FindForContent(string contentId, string contentVideoId);
	}
}
