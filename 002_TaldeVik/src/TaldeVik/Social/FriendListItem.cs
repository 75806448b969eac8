/*
 * One row of the friends scroll list: Init hands the user to its FacebookUserView and keeps the
 * user's Id, while FriendDataScrollList wires up the public toggle.
 */
using TaldeVik.Multiplayer;
using TaldeVik.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Social
{
    public class FriendListItem : MonoBehaviour, ILLScrollElement<TaldeVikUser>
    {
        [SerializeField]
        FacebookUserView userView = null;
        
        [SerializeField]
        public Toggle toggle = null;

        public string userID { get; private set; }

        public void Init(TaldeVikUser dataSource)
        {
            userView.Receive(dataSource);
            userID = dataSource.Id;
        }
    }
}
