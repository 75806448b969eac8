/*
 * Serializable data shapes exchanged with the Parse service through Unity's JsonUtility: the
 * device installation with its callsigns and subscriptions, app listings, user and session data,
 * backup copies of a user's subscriptions, and query criteria. Field names are the JSON keys, so
 * renaming a field changes the wire format.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaldeVik.Parse {
    #region ENTITIES
    [Serializable]
    public class Installation {
        public string appIdentifier;
        public string appVersion;
        public List<string> callSigns;
        public string deviceType;
        public string formFactor;
        public bool implicitPushNotificationsEnabled;
        public string installationId;
        public string localeIdentifier;
        public string localyticsId;
        public string objectId;
        public bool pushNotificationsEnabled;
        public List<Subscription> subscriptions;
        public string timeZone;

        /// <summary>
        /// Lists start empty so callers can add callsigns and subscriptions without null checks.
        /// </summary>
        public Installation()
        {
            subscriptions = new List<Subscription>();
            callSigns = new List<string>();
        }

        public override string ToString() {
            return JsonUtility.ToJson(this);
        }
    }

    [Serializable]
    public class Subscription {

        public string entity;
        public Nullable<DateTime> expiration;
        public string notificationType;
        public string provider;

        /// <summary>
        /// Two subscriptions are equal when entity, notification type, provider and expiration all
        /// match; Nullable equality treats two missing expirations as equal and a missing one as
        /// unequal to any date. List methods such as Contains and Remove compare with this.
        /// </summary>
        public override bool Equals(object obj)
        {
            Subscription sub = obj as Subscription;
            return sub != null &&
                this.entity == sub.entity &&
                this.notificationType == sub.notificationType &&
                this.provider == sub.provider &&
                this.expiration.Equals(sub.expiration);
        }
    }

    [Serializable]
    public class PlatformApp {
        public string appLogoUrl;
        public string appName;
        public int displayOrder;
        public string installUrl;
        public string launchUrl;
        public string os;
    }

    [Serializable]
    public class ParseResponse {
        public string createdAt = "";
        public string objectId = "";
        public string sessionToken = "";
        public string updatedAt = "";
    }

    [Serializable]
    public class AppsResponse {
        public List<PlatformApp> results = new List<PlatformApp>();
    }

    [Serializable]
    public class SubscriptionsResponse {
        public List<BackupSubscription> results = new List<BackupSubscription>();
    }

    [Serializable]
    public class User {
        public string objectId;
        public string password;
        public string sessionToken;
        public string username;
    }

    [Serializable]
    public class InstallationUpdate {
        public string appVersion;
        public List<string> callSigns;
        public bool implicitPushNotificationsEnabled;
        public string localyticsId;
        public bool pushNotificationsEnabled;
        public List<Subscription> subscriptions;
    }

    [Serializable]
    public class BackupSubscription : BackupSubscriptionCreate {
        public string objectId;
        public DateTime updatedAt;
    }

    [Serializable]
    public class BackupSubscriptionCreate {
        /// <summary>
        /// In Parse's ACL format, each key names who is granted the read and write flags of its
        /// entry.
        /// </summary>
        public Dictionary<string, AccessControl> ACL;
        public string device;
        public string deviceType;
        public string installationId;
        public string os;
        public List<Subscription> subscriptions;
        public ObjectPointer user;

        public BackupSubscriptionCreate()
        {
            subscriptions = new List<Subscription>();
            ACL = new Dictionary<string, AccessControl>();
        }
    }

    [Serializable]
    public class BackupSubscriptionUpdate {
        public List<Subscription> subscriptions;

        public BackupSubscriptionUpdate() {
            subscriptions = new List<Subscription>();
        }
    }

    [Serializable]
    public class ObjectPointer {
        /// <summary>
        /// Parse identifies a pointer by a __type of "Pointer" plus className and objectId; the
        /// constructor fills __type so only the other two need setting.
        /// </summary>
        public string __type;
        public string className;
        public string objectId;

        public ObjectPointer() {
            __type = "Pointer";
        }
    }

    [Serializable]
    public class AccessControl {
        public bool read;
        public bool write;
    }

    #endregion
    #region CRITERIA

    [Serializable]
    public class NotEqualCriteria {
        public string Value;
    }

    [Serializable]
    public class UserBackupSubscriptionsRequest {
        /// <summary>
        /// Pairs a criterion on installationId with a pointer to the user whose backups are being
        /// looked up.
        /// </summary>
        public NotEqualCriteria installationId;
        public ObjectPointer user;
    }

    #endregion
}
