/*
 * Maps fixed English keys for handedness, round names, draw round labels, event names and profile
 * labels to French display text. GetTranslation is the lookup and falls back to the NA_KEY entry,
 * "-", for any key that is null or absent from dict.
 */
using System.Collections.Generic;

namespace SolveTor.WelnoNexTennisDataAPI {
  public static class RG_EN_FR {
    /// <summary>
    /// Each constant is the exact raw string that is looked up, for example a key of "right" maps
    /// to "DROITE".
    /// </summary>
    public const string RIGHT_HANDED_KEY = "right";
    public const string LEFT_HANDED_KEY = "left";
    public const string NA_KEY = "NA";
    public const string ROUND1_KEY = "round1";
    public const string ROUND2_KEY = "round2";
    public const string ROUND3_KEY = "round3";
    public const string ROUND4_KEY = "round4";
    public const string QUARTER_FINALS_KEY = "quarterFinals";
    public const string SEMI_FINALS_KEY = "semiFinals";
    public const string DRAW_RD1_KEY = "draw_round1";
    public const string DRAW_RD2_KEY = "draw_round2";
    public const string DRAW_RD3_KEY = "draw_round3";
    public const string DRAW_RD4_KEY = "draw_round4";
    public const string DRAW_QUARTER_FINALS_KEY = "draw_quarterFinals";
    public const string DRAW_SEMI_FINALS_KEY = "draw_semiFinals";
    public const string FINAL_KEY = "finals";
    public const string MENS_SINGLES_KEY = "Men's Singles";
    public const string MENS_DOUBLES_KEY = "Men's Doubles";
    public const string WOMENS_SINGLES_KEY = "Women's Singles";
    public const string WOMENS_DOUBLES_KEY = "Women's Doubles";
    public const string MIXED_DOUBLES_KEY = "Mixed Doubles";

    public const string PLAYS_WITH_KEY = "plays with";

    public const string AGE_KEY = "age";
    public const string WEIGHT_KEY = "weight";
    public const string HEIGHT_KEY = "height";

    #region Public Methods

    /// <summary>
    /// Lookup is exact and case-sensitive: "round2" gives "2EME TOUR", while "Round2", "final" (the
    /// key is "finals") or null all give "-". The null check comes first because TryGetValue throws
    /// ArgumentNullException on a null key.
    /// </summary>
    public static string GetTranslation(string key) {
      string result;
      if (key != null && dict.TryGetValue(key, out result)) {
        return result;
      }

      return dict[NA_KEY];
    }

    #endregion

    #region Private Fields



    /// <summary>
    /// Public and mutable; GetTranslation reads dict[NA_KEY] directly, so removing that entry makes
    /// unknown keys throw KeyNotFoundException. Adding the same key twice in this initializer
    /// throws when the class is first used.
    /// </summary>
    public static Dictionary<string, string> dict = new Dictionary<string, string> {
      {RIGHT_HANDED_KEY, "DROITE"},
      {LEFT_HANDED_KEY, "GAUCHE"},
      {NA_KEY, "-"},
      {ROUND1_KEY, "1ER TOUR"},
      {ROUND2_KEY, "2EME TOUR"},
      {ROUND3_KEY, "3EME TOUR"},
      {ROUND4_KEY, "4EME TOUR"},
      {SEMI_FINALS_KEY, "1/2 FINALE"},
      {QUARTER_FINALS_KEY, "1/4 FINALE"},
      {DRAW_RD1_KEY, "1ER"},
      {DRAW_RD2_KEY, "2EME"},
      {DRAW_RD3_KEY, "3EME"},
      {DRAW_RD4_KEY, "4EME"},
      {DRAW_SEMI_FINALS_KEY, "1/2"},
      {DRAW_QUARTER_FINALS_KEY, "1/4"},
      {FINAL_KEY, "FINALE"},
      {MENS_SINGLES_KEY, "SIMPLE MESSIEURS"},
      {MENS_DOUBLES_KEY, "DOUBLE MESSIEURS"},
      {WOMENS_SINGLES_KEY, "SIMPLE DAMES"},
      {WOMENS_DOUBLES_KEY, "DOUBLE DAMES"},
      {MIXED_DOUBLES_KEY, "DOUBLE MIXTE"},
      {PLAYS_WITH_KEY, "Joue de la main"},
      {AGE_KEY, "âge"},
      {WEIGHT_KEY, "poids"},
      {HEIGHT_KEY, "taille"}
    };

    #endregion

  }
}
