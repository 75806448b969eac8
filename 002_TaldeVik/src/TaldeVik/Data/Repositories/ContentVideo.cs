/*
 * Describes one video stream of a content item: its content and video ids, a projection type and
 * its video data, with the projection names kept as constants.
 */
using SolveTor;

namespace TaldeVik.Data.Repositories
{
	public class ContentVideo
	{
		public string TokenType;
		public string VideoId;
		public string ContentId;
		public string Type;
		public VideoData[] Videos;

		public class Projection
		{
			public const string TwoD = "2dScreen";
			public const string ThreeSixty = "360";
			public const string One80 = "180";
		}
	}
}
