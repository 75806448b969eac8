using System.Linq;
using AesEncryption;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TaldeVik.Tests.OldVersion
{
    /// <summary>The older device sign-in (AuthManager) against the backend stand-in, from the lobby scene.</summary>
    public class OldSignInTests : MainMenuTest
    {
        [Fact]
        public void TheDeviceDeregistersOnFirstStartThenRegistersOnceSignedInAndKeepsItsTokenEncrypted()
        {
            Assert.True(Until(() => AuthManager.Instance != null && AuthManager.Instance.AuthInitialised()));
            Assert.False(AuthManager.Instance.IsAuthorized());
            Assert.Equal(AuthManager.TokenNotFound, AuthManager.Instance.GetAuthToken());

            // Not signed in with the provider yet: the server answers "Not Authorized" on resume.
            AuthManager.Instance.SendMessage("OnApplicationPause", false);
            for (int i = 0; i < 30; i++) EngineLoop.Step();
            Assert.False(AuthManager.Instance.IsAuthorized());

            var token = Backend.AuthorizeDevice("tvprovider", SystemInfo.deviceUniqueIdentifier);
            AuthManager.Instance.SendMessage("OnApplicationPause", false);
            Assert.True(Until(() => AuthManager.Instance.IsAuthorized()));
            Assert.Equal(token, AuthManager.Instance.GetAuthToken());
            var stored = PlayerPrefs.GetString("AppAuthToken");
            Assert.NotEqual(token, stored);
            Assert.Equal(token, AesHandler.Decrypt(stored, AesHandler.encryptionKey));

            // An empty stored token clears the authorisation.
            PlayerPrefs.SetString("AppAuthToken", "");
            Assert.Equal(AuthManager.TokenNotFound, AuthManager.Instance.GetAuthToken());
            Assert.False(AuthManager.Instance.IsAuthorized());
        }
    }
}
