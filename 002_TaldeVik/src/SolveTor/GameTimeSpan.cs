/*
 * Serializable pair of start and end times kept as unparsed strings.
 */
namespace SolveTor {
    [System.Serializable]
    public class GameTimeSpan {
        public string startTime;
        public string endTime;
    }
}
