using UnityEngine;
using System.Collections;

/// <summary>
/// One leaderboard row; numbers come in as doubles and are truncated to int.
/// </summary>
public class PostBlitzUserData
{		
	public string username;
	public int rank;
	public int score;
	public string profileImage; //use to pass the user photo Url string. this can be null and not displayed
	
	public PostBlitzUserData()
	{}
	
	public PostBlitzUserData( Hashtable hash )
	{
		if(hash["username"] != null) username = hash["username"].ToString();
		// The cast throws if the value is anything but a boxed double.
		if(hash["rank"] != null) rank = (int)(double)hash["rank"];
		if(hash["score"] != null) score = (int)(double)hash["score"];
		if(hash["profileImage"] != null) profileImage = hash["profileImage"].ToString();
	}
}
