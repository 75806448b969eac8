/*
 * Serializable match row shown in the scroll list. ElementItem reads its teams, scheduledAt and
 * matchURL.
 */
using System;

[Serializable]
public class Results
{
    public string url;

    public string gameID;

    public string tournamentURL;
    public string tournamentName;

    public string matchURL;

    public Teams[] teams;

    public string stageName;
    public string roundNumber;

    public string scheduleStripeImage;

    public string scheduledAt;
}
