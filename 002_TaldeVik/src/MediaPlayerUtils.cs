/*
 * Prepares a media player for one playback request. It first clears any HTTP header JSON left on
 * the iOS, macOS and Android platform options. It then applies authorization according to
 * tokenType, either by appending the token to the video URI or by writing a JSON header object to
 * those three platforms.
 */
using System.Text;
using TaldeVik.Configuration;
using TaldeVik.Security;
using RenderHeads.Media.AVProVideo;
using UnityEngine;

static class MediaPlayerUtils
{
	public static void PrepareMediaPlayer(string tokenType, IAuthorizationService authorizationService, ref MediaPlayer mediaPlayer, ref string videoUri)
	{
		mediaPlayer = ResetMediaPlayerToDefaults(mediaPlayer);

		// An unrecognised tokenType matches no case, so the player ends with no headers and the
		// URI is left unchanged.
		switch (tokenType)
		{
			case "akamai":
				// The raw token value becomes the query string, so a URI u turns into u?token; no
				// headers are set in this case.
				videoUri += "?" + authorizationService.AuthorizationToken.Value;
				break;
			case "zentatia_epg":
				string platformOptionsJson = $"{{ \"Authorization\": \"{authorizationService.AuthorizationToken.Value}\" }}";

				mediaPlayer.PlatformOptionsIOS.httpHeaderJson = platformOptionsJson;
				mediaPlayer.PlatformOptionsMacOSX.httpHeaderJson = platformOptionsJson;
				mediaPlayer.PlatformOptionsAndroid.httpHeaderJson = platformOptionsJson;
				break;
			case "fifa":
				// With empty credentials only an error is logged, and the player keeps the headers
				// cleared by the reset.
				if (string.IsNullOrEmpty(authorizationService.AuthenticationService.Credentials.Value))
				{
					Debug.LogError("[PrepareMediaPlayer] Credentials cannot be null or empty");
					break;
				}
				string clientId = ConfigurationManager.BuildConfiguration.ClientId;

				var plainTextBytes = Encoding.UTF8.GetBytes(authorizationService.AuthenticationService.Credentials.Value);
				var assetCreds = System.Convert.ToBase64String(plainTextBytes);

				// The header value is the client id, a space, then the Base64 of the UTF-8
				// credential bytes.
				var authValue = $"{{ \"LL-Auth\": \"{clientId} {assetCreds}\" }}";

				mediaPlayer.PlatformOptionsIOS.httpHeaderJson = authValue;
				mediaPlayer.PlatformOptionsMacOSX.httpHeaderJson = authValue;
				mediaPlayer.PlatformOptionsAndroid.httpHeaderJson = authValue;
				break;
		}
	}

	/// <summary>
	/// Clearing all three header fields first stops a header from an earlier call from carrying
	/// over to this one. The method returns the same player instance it received.
	/// </summary>
	private static MediaPlayer ResetMediaPlayerToDefaults(MediaPlayer mediaPlayer)
	{
		mediaPlayer.PlatformOptionsIOS.httpHeaderJson = null;
		mediaPlayer.PlatformOptionsMacOSX.httpHeaderJson = null;
		mediaPlayer.PlatformOptionsAndroid.httpHeaderJson = null;

		return mediaPlayer;
	}
}
