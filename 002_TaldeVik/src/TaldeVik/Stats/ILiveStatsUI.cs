namespace TaldeVik.Stats
{
    /// <summary>
    /// A view that shows the value of one live stat (LiveStatsComponent hands it each new value).
    /// </summary>
    public interface ILiveStatsUI
    {
        void SetValue(string value);
    }
}
