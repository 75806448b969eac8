/*
 * Holds the fields parsed from one deeplink and can raise DEEPLINK_RECEIVED with itself as both
 * sender and payload. As a ScriptableObject with a CreateAssetMenu entry, an asset instance can
 * raise a preset deeplink.
 */
using UnityEngine;

namespace TaldeVik.Deeplinking
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "DeeplinksArgs")]
    public class DeeplinksArgs : ScriptableObject
    {
        public const string GAME_TYPE = "game";
        public const string INVITE_TYPE = "invite";       

        public string type;
        public string gameId;
        public string authToken;
        public string friendId;
        public string contentId;
        public string teamId;
        public string channel;
        public string campaign;
        public MiriTro.NortaNor.NortaNorDeeplink dtvDeeplink;
        public string tormetro_client_id;

        public override string ToString()
        {
            // Leaves out dtvDeeplink and tormetro_client_id, but includes authToken.
            return string.Format("type: {0} \n game id:{1}\n authToken:{2}\n friend id:{3}\n content id:{4}\n team id:{5}\n channel:{6}\n campaign:{7}", type,gameId,authToken,friendId,contentId,teamId,channel,campaign);
        }

        public void RaiseDeeplinkReceived()
        {
            EventManager.Raise(Events.DEEPLINK_RECEIVED, this, new DeeplinksEvent(this));
        }
    }
}
