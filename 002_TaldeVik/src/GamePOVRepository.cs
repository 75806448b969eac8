/*
 * Holds the current GamePOV in a settable property.
 */
using SolveTor;

public class GamePOVRepository
{

    public GamePOVRepository()
    {
    }


    public GamePOV CurrentGamePOV { get; set; }
}
