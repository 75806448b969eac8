/*
 * Only logs a warning when a URL contains an S3 host name; the URL itself is left unchanged.
 */
using UnityEngine;
using UnityEngine.Networking;

public static class UrlValidator {

  public static void ValidateUrlUseCdn(string url) {
    if (url.Contains(".s3.amazonaws.com")) {
      Debug.LogWarningFormat("[WWW] S3 URLs found in {0}, convert them to CloudFront URLs for best performance", url);
    }
  }

}
