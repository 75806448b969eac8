/*
 * Shows a two-player tennis stats panel fed by GameDataManager subscriptions that are registered
 * in Awake and removed in OnDestroy. One callback gets the game database and writes both players'
 * names. The other gets live aggregate data on each update, writes every stat as text for both
 * sides, then colours each pair by comparing numbers parsed back from that text. The text has to
 * be written before the colouring runs, because SetStatColor reads only the Text components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Queries database object at a layout-specific address to retrieve tennis-specific aggregate data, and fills
/// out the UI elements in the UI prefabs as new data are received.
/// </summary>
public class StatsTennisTab : TabBase
{
	/// <summary>
	/// Live subscription address for the per-side aggregate stats.
	/// </summary>
	private const string AGGREGATES_ADDRESS = "aggregates";
	/// <summary>
	/// Address passed to the non-live subscription that delivers the game and its players.
	/// </summary>
	private const string DATA_ADDRESSES = "game|players";

	#region Text Fields
	[SerializeField]
	private Text player1Name;
	[SerializeField]
	private Text player2Name;
	
	[SerializeField]
	private AcesDisplay aces;
	
	[SerializeField]
	private DoubleFaultsDisplay doubleFaults;
	
	[SerializeField]
	private FirstServeDisplay firstServes;
	
	[SerializeField]
	private FirstServePointsWonDisplay firstServePointsWon;
	
	[SerializeField]
	private SecondServePointsWonDisplay secondServePointsWon;
	
	[SerializeField]
	private BreakPointsWonDisplay breakPointsWon;

	/// <summary>
	/// Used for the worse value, and for both values when they are tied or cannot be parsed.
	/// </summary>
	[SerializeField]
	[Space]
	private Color losingColor;

	/// <summary>
	/// Used for the better value of a pair.
	/// </summary>
	[SerializeField]
	private Color winningColor;

	#endregion

	#region Container Types

	[Serializable]
	public class AcesDisplay 
	{
		public Text player1AcesText;
		public Text player2AcesText;
	}

	[Serializable]
	public class DoubleFaultsDisplay
	{
		public Text player1DoubleFaultsText;
		public Text player2DoubleFaultsText;
	}

	[Serializable]
	public class FirstServeDisplay
	{
		public Text player1FirstServeText;
		public Text player2FirstServeText;
	}

	[Serializable]
	public class FirstServePointsWonDisplay
	{
		public Text player1FirstServePointsWonText;
		public Text player2FirstServePointsWonText;
	}

	[Serializable]
	public class SecondServePointsWonDisplay
	{
		public Text player1SecondServePointsText;
		public Text player2SecondServePointsText;
	}

	[Serializable]
	public class BreakPointsWonDisplay
	{
		public Text player1BreakPointsWonText;
		public Text player2BreakPointsWonText;
	}

	#endregion

	#region Lifecycle

	private void Awake()
	{
		// Live aggregates go to RefreshStats; the game data goes to HandleDatabaseLoaded.
		GameDataManager.instance.SubscribeLive(AGGREGATES_ADDRESS, RefreshStats);
		GameDataManager.instance.Subscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
	}

	private void OnDestroy()
	{
		// Removes the same address and handler pairs that Awake registered.
		GameDataManager.instance.UnsubscribeLive(AGGREGATES_ADDRESS, RefreshStats);
		GameDataManager.instance.Unsubscribe(DATA_ADDRESSES, HandleDatabaseLoaded);
	}

	private void HandleDatabaseLoaded(SolveTor.Database database)
	{
		// The cast expects a tennis game database; any other type throws InvalidCastException.
		SolveTor.TennisGameDatabase data = (SolveTor.TennisGameDatabase)database;
		
		// Players are matched by ID against player1ID and player2ID, not by their order in the
		// array.
		SolveTor.TennisPlayer player1Data = Array.Find(data.game.players, player => player.playerID == data.game.player1ID);
		SolveTor.TennisPlayer player2Data = Array.Find(data.game.players, player => player.playerID == data.game.player2ID);
		player1Name.text = player1Data.name.ToUpper();
		player2Name.text = player2Data.name.ToUpper();
	}

	#endregion

	private void RefreshStats(SolveTor.GameLiveDatabase gameLiveDatabase) 
	{
		// The cast expects tennis live data; any other type throws InvalidCastException.
		SolveTor.GameLiveDatabaseTennis data = (SolveTor.GameLiveDatabaseTennis)gameLiveDatabase;
		
		// The left aggregate fills the player 1 column and the right aggregate fills player 2.
		SolveTor.TennisAggregateData player1Data = data.aggregates["left"];
		SolveTor.TennisAggregateData player2Data = data.aggregates["right"];

		aces.player1AcesText.text = player1Data.aces.ToString();
		doubleFaults.player1DoubleFaultsText.text = player1Data.doubleFault.ToString();
		firstServes.player1FirstServeText.text = player1Data.firstServe.ToString();
		firstServePointsWon.player1FirstServePointsWonText.text = player1Data.firstServePointsWon.ToString();
		secondServePointsWon.player1SecondServePointsText.text = player1Data.secondServePointsWon.ToString();
		// Example: 2 won out of 5 is shown as "2/5".
		breakPointsWon.player1BreakPointsWonText.text = string.Format(
		"{0}/{1}", player1Data.breakPointsWonNum.ToString(), player1Data.breakPointsWonDenom.ToString());

		aces.player2AcesText.text = player2Data.aces.ToString();
		doubleFaults.player2DoubleFaultsText.text = player2Data.doubleFault.ToString();
		firstServes.player2FirstServeText.text = player2Data.firstServe.ToString();
		firstServePointsWon.player2FirstServePointsWonText.text = player2Data.firstServePointsWon.ToString();
		secondServePointsWon.player2SecondServePointsText.text = player2Data.secondServePointsWon.ToString();
		breakPointsWon.player2BreakPointsWonText.text = string.Format(
		"{0}/{1}", player2Data.breakPointsWonNum.ToString(), player2Data.breakPointsWonDenom.ToString());

		// Colouring runs after all the text is written, because it compares the displayed values.
		SetStatColor(aces.player1AcesText, aces.player2AcesText, true);
		// A double fault counts against the player, so the lower count is coloured as winning.
		SetStatColor(doubleFaults.player1DoubleFaultsText, doubleFaults.player2DoubleFaultsText, false);
		SetStatColor(firstServes.player1FirstServeText, firstServes.player2FirstServeText, true);
		SetStatColor(firstServePointsWon.player1FirstServePointsWonText, firstServePointsWon.player2FirstServePointsWonText, true);
		SetStatColor(secondServePointsWon.player1SecondServePointsText, secondServePointsWon.player2SecondServePointsText, true);
		// Break points display as "won/total"; the pair is coloured by the won count only.
		SetStatColor(breakPointsWon.player1BreakPointsWonText, breakPointsWon.player2BreakPointsWonText, true);
	}

	// higherIsBetter: true = color the higher number with winningColor, 
	//                 false = color the lower number with winningColor
	private void SetStatColor(Text textfield1, Text textfield2, bool higherIsBetter) 
	{
		// Values are parsed back from the displayed text; for text such as "3/5" only the part
		// before the slash is compared.
		int player1Int = 0;
		int player2Int = 0;
		// These results are replaced by the parse in the condition below.
		int.TryParse(textfield1.text, out player1Int);
		int.TryParse(textfield2.text, out player2Int);

		// equal (or can't convert to int, so things will be equal, at the least)
		if (!int.TryParse(textfield1.text.Split('/')[0], out player1Int)  || ! int.TryParse(textfield2.text.Split('/')[0], out player2Int)
			|| player1Int == player2Int) {
			// Tie example: 4 against 4 colours both with losingColor.
			textfield1.color = losingColor;
			textfield2.color = losingColor;
			return;
		}

		// colors with higher being better
		if (higherIsBetter) {
			// Example: aces 3 against 1 colours player 1 as winning.
			if (player1Int > player2Int) {
				textfield1.color = winningColor;
				textfield2.color = losingColor;
			} else {
				textfield2.color = winningColor;
				textfield1.color = losingColor;
			}
			return;
		}

		// colors with lower being better
		if (player1Int > player2Int) {
			textfield2.color = winningColor;
			textfield1.color = losingColor;
		} else {
			textfield1.color = winningColor;
			textfield2.color = losingColor;
		}
		return;
	}
}
