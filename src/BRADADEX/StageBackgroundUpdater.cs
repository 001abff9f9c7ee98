/*
 * Loads a stage background texture into a UITexture each time the component is enabled, choosing
 * the stage from the player's arena tier or, in turn-based or friend play, from the current stage.
 */
namespace BRADADEX {
	using UnityEngine;
	using SelneRa;

	public class StageBackgroundUpdater : MonoBehaviour {

		[SerializeField]
		private UITexture mStage = null;

		private void OnEnable() {
			UpdateBackground();
		}

		private void UpdateBackground() {
			if(mStage) {
				// Arena tier counts from 1 and the cast uses tier - 1, so tier 1 maps to the Stage
				// value 0 and tier 3 to 2.
				string stageIndex = ((Stage) (UserData.pPlayer.arenaTier - 1)).ToString();

				if (BullyFSM.pInstance != null
					&& (BullyFSM.pInstance.current.name == "TurnBased"
					|| BullyFSM.pInstance.current.name == "PlayWithFriends")) {
					stageIndex = StageManager.currentStage.ToString();
				}
				
				string path = "stagebackgrounds/" + stageIndex;
				ResourceManager.Load(path, OnBackgroundLoaded, ResourceManager.ResourceType.Object);
			}
		}

		private void OnBackgroundLoaded (ResourceEvent resourceEvent, string url, object texture, object userData)
		{
			// Only a completed load that yields a Texture changes the image; anything else keeps
			// the old one.
			if (resourceEvent == ResourceEvent.COMPLETE) {
				if(texture is Texture) {
					mStage.mainTexture = (Texture) texture;
				}
			}
		}

	}
}
