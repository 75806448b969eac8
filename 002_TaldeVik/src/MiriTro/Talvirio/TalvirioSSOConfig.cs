/*
 * Settings of the Talvirio sign-in (TalvirioSSOInstaller's serialized fields): the SSO host with the
 * partner's key and secret that sign the heartbeat, and the entitlement service (DES) with the
 * partner's key and password that sign the entitlement request.
 */
using System;

namespace MiriTro.Talvirio
{
    [Serializable]
    public class TalvirioSSOConfig
    {
        public string Hostname;
        public string SecretKey;
        public string Language;
        public string PartnerKey;
    }

    [Serializable]
    public class TalvirioDESConfig
    {
        public string Domain;
        public string Language;
        public string PartnerKey;
        public string PartnerPassword;
    }
}
