/*
 * Shows how many times the player won one tournament and loads that tournament's trophy image from
 * "tournamentsettings/<name>". A short tap that isn't part of a scroll drag shows a tooltip with
 * the localized tournament name. Init must run first, since it stores the name and wires the drag
 * callbacks and the press listener.
 */
using UnityEngine;

using SelneRa;

public class TrophiesWidget : UIDragScrollView 
{
	public UITexture 	_Trophies;
	public UILabel 		_TotalTrophiesWon;
	
	public CGWidget		_ToolTipWidget;
	
	float					mPressBeginTime = 0f;
	bool					mIsDragging = false;
	string					mTournamentName = string.Empty;
	
	public void Init(string tournament, UserData playerData)
	{
		mTournamentName = tournament;
		// A tournament missing from TournamentsWon shows "0".
		if(playerData.TournamentsWon.ContainsKey(tournament))
		{
			_TotalTrophiesWon.text = playerData.TournamentsWon[tournament].ToString();
		}
		else
		{
			_TotalTrophiesWon.text = "0";
		}
		
		ResourceManager.Load("tournamentsettings/"+tournament, OnTrophyTextureLoaded, ResourceManager.ResourceType.Object, null);
		
		scrollView.onDragStarted += ()=>{ mIsDragging = true;};
		scrollView.onDragFinished += ()=>{ mIsDragging = false;};
		
		UIEventListener.Get(this.gameObject).onPress += OnTrophyPressed;
	}
	
	void OnTrophyTextureLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
			_Trophies.mainTexture = inObject as Texture;
		}
		else if(inEvent == ResourceEvent.ERROR)
		{
			Debug.LogError("Error loading Texture :" + inURL);
		}
	}
	
	void OnTrophyPressed(GameObject go, bool isPressed)
	{
		if(isPressed)
		{
			mPressBeginTime = Time.realtimeSinceStartup;
		}
		else
		{
			// A tap counts only if released within 0.15 s and not during a drag. A 0.1 s press
			// shows the tooltip; a 0.2 s press or a drag does not.
			if(Time.realtimeSinceStartup - mPressBeginTime < 0.15f && !mIsDragging)
			{
				InstantiateToolTip();
			}
		}
	}
	
	void InstantiateToolTip()
	{
		_ToolTipWidget.gameObject.SetActive(true);
		_ToolTipWidget.transform.position = this.transform.position;
		// The localization key is the tournament name in lower case.
		_ToolTipWidget._Label.text = Localization.Get(mTournamentName.ToLower());
		_ToolTipWidget.transform.localScale = Vector3.zero;
		_ToolTipWidget.PlayAnim("Show");
	}
}
