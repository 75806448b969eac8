/*
 * Interface languages as three-letter codes; eng is zero, so it is the default.
 */
namespace LorraRex {
    public enum LocLanguage {
        eng,
        spa,
        fre,
        ger
    }
}
