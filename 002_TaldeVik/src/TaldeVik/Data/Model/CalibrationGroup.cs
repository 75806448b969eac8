using SolveTor;

namespace TaldeVik.Data.Model
{
    public class CalibrationGroup
    {
        public string Id;
        public GamePOVPin[] Pins; // These are pins that users use to calibrate correct screen pose
        public GamePOVScreen Screen;
    }
}
