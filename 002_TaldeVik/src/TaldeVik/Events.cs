using UnityEngine;
using TaldeVik.Moments;
using System;
using TaldeVik.Deeplinking;
using TaldeVik.Social;

namespace TaldeVik
{
    public class Events
    {
        /// <summary>
        /// Event raised when player selects a different FavoriteMomentCategory filter.
        /// </summary>
        public static readonly LLEvent<ActionMomentList> FILTER_SET = new LLEvent<ActionMomentList>();

        /// <summary>
        /// Event raised when the current user's data has changed
        /// </summary>
        public static readonly LLEvent<LLUserIdEventArgs> USER_PROPERTY_CHANGED = new LLEvent<LLUserIdEventArgs>();

        /// <summary>
        /// Event raised when a user's data is refreshed
        /// </summary>
        public static readonly LLEvent<TaldeVikUserEventArgs> LL_USER_REFRESH = new LLEvent<TaldeVikUserEventArgs>();
        
        public static readonly LLEvent<SocialLoginEventArgs> USER_LOGIN_TO_FB = new LLEvent<SocialLoginEventArgs>();
        public static readonly LLEvent<EventArgs> USER_TRY_CONNECT_FB = new LLEvent<EventArgs>();
        public static readonly LLEvent<EventArgs> FRIENDSLIST_INITIALIZED = new LLEvent<EventArgs>();
        public static readonly LLEvent<EventArgs> USER_LOGGED_OUT_OF_FB = new LLEvent<EventArgs>();
        public static readonly LLEvent<FacebookLoginResponseEventArgs> RECEIVED_LOGIN_RESPONSE_FROM_FB = new LLEvent<FacebookLoginResponseEventArgs>();
        public static readonly LLEvent<EventArgs> RECEIVED_LOGIN_ERROR_FROM_BACKEND = new LLEvent<EventArgs>();
        
        public static readonly LLEvent<DeeplinksEvent> DEEPLINK_RECEIVED = new LLEvent<DeeplinksEvent>();
    }

    /// <summary>
    /// Class to contain camera event names
    /// </summary>
    public class CameraEvents {
        /// <summary>
        /// Event name for resetting player camera to match window
        /// </summary>
        public const string RESET_PLAYER_CAMERA_MW_EVENT = "EVENT_RESET_PLAYER_CAMERA_MW";
    }

    public class RGTableTabEvents {
        /// <summary>
        /// Raised when a player selects another game to view its leaderboard
        /// </summary>
        public static readonly LLEvent<RGGameSelectedEventArgs> SELECTED_NEW_GAME = new LLEvent<RGGameSelectedEventArgs>();
    }
}
