// Stand-in for the Game of Whales SDK (analytics/offers service): not rebuilt. Calls are printed and dropped.
using UnityEngine;

public class GameOfWhales
{
    private static readonly GameOfWhales sInstance = new GameOfWhales();

    public static GameOfWhales Instance
    {
        get { return sInstance; }
    }

    /// <summary>Push token registration: printed and dropped.</summary>
    public void UpdateToken(string token, string provider)
    {
        Debug.Log("[GameOfWhales stand-in] push token update for " + provider + " dropped");
    }
}
