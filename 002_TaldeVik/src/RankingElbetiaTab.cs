/*
 * Shows a ranking image on the tab: when game data for the table menu parameters loads, its
 * rankingURL is passed to the URLImage, and the subscription is removed on destroy.
 */
using TaldeVik.Core;
using SolveTor;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RankingElbetiaTab : TabBase
{
    [SerializeField]
    private URLImage rankingData;

    private string dataAddress = "game|tableMenuParams";


    private void Start()
    {
        GameDataManager.instance.Subscribe(dataAddress, HandleDatabaseLoaded);
    }

    private void OnDestroy()
    {
        GameDataManager.instance.Unsubscribe(dataAddress, HandleDatabaseLoaded);
    }

    private void HandleDatabaseLoaded(Database database)
    {
        rankingData.SetImage(((GameDatabase) database).baseGameData.tableMenuParams.rankingURL);
    }
}
