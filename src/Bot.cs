/*
 * Unity component that holds a bot's difficulty and multiplayer tier; mutiplayerType starts as
 * beginner (1).
 */
using UnityEngine;

public class Bot : MonoBehaviour
{
    public MutiplayerType mutiplayerType = MutiplayerType.beginner;

    public BotDifficulty botDifficulty;

	public enum BotDifficulty
	{
		easy,
		med,
		hard,
		bounme,
	}

	public enum MutiplayerType
	{
		beginner = 1,
		veteran = 2,
		king = 3,
	}
}
