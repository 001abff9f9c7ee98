using UnityEngine;
using System;
using SelneRa;

public class GuiButton : MonoBehaviour
{
	/// <summary>
	/// Sound played on press when a button leaves sound empty or null.
	/// </summary>
	public static string defaultSoundID = "GUIDefaultClick";

	public bool mute = false;
	public string sound = "";
	public bool fireOnce = false;

	public UILabel label = null;

	// sprite to show instead of the main sprite when button is pressed down
	public string downSpriteName;
	// toggle sprite
	public string toggleSpriteName;
	public bool isToggled = false;
	
	//Custom Data string
	public string data;

	/// <summary>
	/// The down tints apply only when a button has neither a down sprite nor a toggle sprite.
	/// </summary>
	public UnityEngine.Color spriteDownColorTint = new UnityEngine.Color (0.35f, 0.35f, 0.35f, 1f);
	public UnityEngine.Color labelDownColorTint = new UnityEngine.Color (0.35f, 0.35f, 0.35f, 1f);

	public event Action <GuiButton> OnClicked;
	public event Action <GuiButton> OnPressed;
	public event Action <GuiButton, bool> OnToggle;

	public UISprite sprite;
	string originalSpriteName;
	UnityEngine.Color originalSpriteColor;
	UnityEngine.Color originalLabelColor;
	bool hasLabel = false;
	bool	isSprite = true;

	/// <summary>
	/// Caches the starting sprite name and colors so OnPress can restore them; any change to the
	/// sprite after Awake is lost on release.
	/// </summary>
	void Awake()
	{
		if(label != null) hasLabel = true;

		// Falls back to a UISprite on the same object; without one the button changes no sprite or
		// tint and gets no collider here.
		if(sprite == null) sprite = GetComponent<UISprite>();
		if(sprite == null)	isSprite = false;

		if(isSprite)
		{
			originalSpriteColor = sprite.color;
			originalSpriteName = sprite.spriteName;
			if(hasLabel)	originalLabelColor = label.color;
		}

		// ensure button states should be based on the sprite
		if(isSprite)
		{
			// ensure down sprite
			if(downSpriteName != string.Empty && sprite.atlas.GetSprite(downSpriteName) == null)
				downSpriteName = string.Empty;

			// ensure toggle sprite
			if(toggleSpriteName != string.Empty && sprite.atlas.GetSprite(toggleSpriteName) == null)
				toggleSpriteName = string.Empty;
			
			// add widget collider if we need one but don't have one
			if(!(bool)GetComponent<Collider>())
			{
				NGUITools.AddWidgetCollider(gameObject);
			}
		}
	}

	/// <summary>
	/// Tint or down sprite goes on with the press and comes off on release; toggle sprites change
	/// only on press.
	/// </summary>
	void OnPress(bool isDown)
	{
		if(isDown)
		{
			// play sound
			if (!mute)
			{
				if(string.IsNullOrEmpty(sound))
					AudioController.PlaySFX(GuiButton.defaultSoundID);
				else
					AudioController.PlaySFX(sound);	
			}

			// A valid down sprite takes precedence over the toggle sprite, so a button with both
			// never toggles.
			if(downSpriteName == string.Empty && toggleSpriteName == string.Empty)
			{
				// default behavior when no sprite for down and toggle states
				if(isSprite)	sprite.color = spriteDownColorTint;
				if(hasLabel) label.color = labelDownColorTint;
			}
			// update the current sprite to the appropriate down/toggle state
			else if(isSprite)
			{
				// update down sprite
				if(downSpriteName != string.Empty)
				{
					sprite.spriteName = downSpriteName;
				}
				// update toggle sprite
				else
				{
					// Each press flips the toggle, before OnToggle fires, so handlers receive the
					// new state.
					isToggled = !isToggled;

					if(isToggled)	sprite.spriteName = toggleSpriteName;
					else			sprite.spriteName = originalSpriteName;

					// FIRE OFF TOGGLE CALLBACK
					if(OnToggle != null)	OnToggle(this, isToggled);
				}

				// Down and toggle sprites may differ in size from the original, so the widget is
				// resized to match.
				sprite.MakePixelPerfect();
			}

			// FIRE OFF PRESSED CALLBACK
			if(OnPressed != null)	OnPressed(this);
		}

		// A toggle sprite stays after release, so only the tint or down sprite is undone here.
		if(!isDown && isSprite)
		{
			// reset regular state if there is no down/toggle sprite
			if(downSpriteName == string.Empty && toggleSpriteName == string.Empty)
			{
				sprite.color = originalSpriteColor;
				if(hasLabel) label.color = originalLabelColor;
			}
			// reset to original sprite if we were showing the down state and there is no toggle sprite being used
			else if(downSpriteName != string.Empty)
			{
				sprite.spriteName = originalSpriteName;
				sprite.MakePixelPerfect();
			}
		}
	}

	// handle click
	void OnClick ()
	{
		// turn off button collider
		if (fireOnce)	GetComponent<Collider>().enabled = false;

		// FIRE OFF CLICKED CALLBACK
		if(OnClicked != null && (toggleSpriteName == string.Empty || toggleSpriteName == null))
		{
			// Toggle buttons never raise OnClicked; listen to OnToggle for them instead.
			OnClicked(this);
		}
	}

	/// <summary>
	/// Re-enables a button that fireOnce or SetToggledState disabled.
	/// </summary>
	public void ResetInteractivity ()
	{
		// turn on button collider
		GetComponent<Collider>().enabled = true;	
	}

	/// <summary>
	/// Sets the toggle from code without raising OnToggle; while toggled the button takes no input.
	/// </summary>
	public void SetToggledState (bool toggle)
	{
		// update text/sprites
		if (isSprite && !string.IsNullOrEmpty(toggleSpriteName)) sprite.spriteName = toggle ? toggleSpriteName : originalSpriteName;
		if(hasLabel)	label.color = toggle ? labelDownColorTint : originalLabelColor;

		// disable button collider while toggled
		GetComponent<Collider>().enabled = !toggle;
	}
	
}
