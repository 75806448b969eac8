using UnityEngine;
using PubNubMessaging.Core;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

/// <summary>
/// This class handle our PubnuB Subscriber's instance.
/// There is no need for publishing in real
/// </summary>
/// 
public class PubNubManager: MonoBehaviour
{
	public static PubNubManager Instance { get; private set; }

	// Messaging Object
	private Pubnub pubnub;

	// These flags are set once all the necessary variables for PubNub instance are initialized.
	private bool pubnubIsReady = false;
	private HashSet<string> channelsSubscribed;
	private CoroutineQueue coroutineQueue;
	private bool suiteLoaded = false;

	public static class MessageType
	{
		// the following messages types shall be sent by subscribe messages
		public const string GameEnd = "game_end";
		public const string Updated = "updated";
		public const string Created = "created";
	}

	void Awake(){
		Instance = this;
		coroutineQueue = new CoroutineQueue (this);
		SuiteManager.suiteLoaded +=  SuiteLoaded;
	}

	// Use this for initialization
	void Start ()
	{
		//In MainMenu we need to wait until we can receive applicationSettings from web, the mainMenu dependeds on video sub_key setting
		string subKey = MainMenuDataManager.instance.mainMenuDatabase.applicationSettings.pubnubSubscribeKey;
		if (TaldeVikScenes.IsActiveScene("MainMenu"))
		{
			MainMenuDataManager.instance.Subscribe("mainMenuGames",InitPubNub);
		}
		else if( !string.IsNullOrEmpty(subKey) )
		{
			InitPubNub(subKey);
		}

    }

	void OnDestroy(){
		SuiteManager.suiteLoaded -= SuiteLoaded;
		if (TaldeVikScenes.IsActiveScene("MainMenu"))
		{
			MainMenuDataManager.instance.Unsubscribe("mainMenuGames",InitPubNub);
		}

		//Make sure we clear channels and stop subscribed loops before pubnub object is destroyed
		if (channelsSubscribed != null) foreach (string channel in channelsSubscribed) {
			// Every subscribed channel is unsubscribed before CleanUp, so the subscribe loops stop
			// before the client is released.
			Unsubscribe (channel, (string msg) => { DisplayMessage (msg); });
		}
		if (pubnub != null) pubnub.CleanUp ();
	}

	/// <summary>
	/// This database overload runs only once, guarded by pubnubIsReady, and unlike the string
	/// overload it does not wait for the suite to load.
	/// </summary>
	private void InitPubNub(SolveTor.Database database){
		if (!pubnubIsReady) {
			channelsSubscribed = new HashSet<string>();
			SolveTor.MainMenuDatabase mainMenu = (SolveTor.MainMenuDatabase)database;
			// Initializing a Pubnub Object
			pubnub = new Pubnub (string.Empty, mainMenu.applicationSettings.pubnubSubscribeKey);
			pubnub.PubnubLogLevel = LoggingMethod.Level.Error;
			pubnubIsReady = true;

			//Initilize Coroutine Queue
			coroutineQueue.StartLoop ();
		}
	}

	private void InitPubNub(string subKey){
		channelsSubscribed = new HashSet<string>();
		// Initializing a Pubnub Object
		pubnub = new Pubnub (string.Empty, subKey);
		pubnub.PubnubLogLevel = LoggingMethod.Level.Error;
		pubnubIsReady = true;
		// The wait is queued ahead of any subscriptions so they run only after it finishes.
		coroutineQueue.EnqueueAction (WaitSuiteLoaded ());
		//Initilize Coroutine Queue
		coroutineQueue.StartLoop ();
	}

	private void SuiteLoaded(POVStadiumView[] pov){
		suiteLoaded = true;
	}

	IEnumerator WaitSuiteLoaded(){
		// The wait ends as soon as the suite has loaded or a POVManager exists.
		while (!suiteLoaded && POVManager.Instance == null) {
			yield return null;
		};
	}

	public void Subscribe(string channel, System.Action<string, string, string> callback = null, bool updateDB = false ){
		coroutineQueue.EnqueueAction(SubscribeCoroutine(channel, callback, updateDB));
	}

	/// This function is temporary only used for detect mainMenu channel and suite channel
	public void Unsubscribe( string channel, System.Action<string> HandleReturnMessage){
		pubnub.Unsubscribe<string>(channel, HandleReturnMessage, DisplayMessage, DisplayMessage, DisplayErrorMessage);
	}

	public IEnumerator SubscribeCoroutine(string channel, System.Action<string,string,string> callback, bool updateDB = false){
		// Wait For network reachability before subscribing
		yield return WaitForNetworkReachability (30, 10);
		channelsSubscribed.Add(channel);
		if( callback == null ){
			callback = delegate(string a,string b, string c) {
				// null delegate, unneeded if we conditionally invoke below
			};
		}
		System.Action<string> ReturnMessage = result => {
			string messageType;
			string response = ParseSubscribeResponse(result, out messageType);
			if (!string.IsNullOrEmpty(response)) {
				// With updateDB set, the callback runs only after DataEventsManager has applied
				// the update.
				if (updateDB) {
					DataEventsManager.instance.UpdateElement (response, 
						() => {
							callback ( response, messageType, channel );
						}
					);
				} else {
					callback ( response, messageType, channel );
				}
			}
		};
		pubnub.Subscribe<string>(channel, ReturnMessage, DisplayMessage, DisplayErrorMessage );
	}

	// a callback criteria to make sure message was sent successfully
	void DisplayMessage(string result) { }

	// Error callback
	void DisplayErrorMessage(PubnubClientError pubnubError) {
		Debug.LogError(string.Format (
			"Pubnub Error\n Channel: {0}\n Description:{1}", 
			pubnubError.Channel, 
			pubnubError.Description));
	}

	// Parse Response
	private string ParseSubscribeResponse(string response, out string messageType){
		// The response is expected to be a JSON array whose first element is an object holding
		// message_type and message; the second element is read but not used.
		List<object> responses = Json.Deserialize (response) as List<object>;
		string msgTypeJSON = responses.ToArray()[0].ToString();
		var msg = responses.ToArray()[1].ToString();

		var msgType = Json.Deserialize (msgTypeJSON) as Dictionary<string, object>;
		messageType = msgType ["message_type"].ToString();
		return Json.Serialize(msgType["message"]);
	}

	private IEnumerator WaitForNetworkReachability(int waitTime, int trials){
		while (Application.internetReachability == NetworkReachability.NotReachable && trials > 0){
			trials--;
			yield return new WaitForSeconds(waitTime);	
		}
	}

}
