/*
 * The state of a game in a tournament tab (TournamentTabParams.gameState). It is asked from the
 * game scheduler, and no code reads its values.
 */
namespace SolveTor
{
    public enum gameState
    {
    }
}
