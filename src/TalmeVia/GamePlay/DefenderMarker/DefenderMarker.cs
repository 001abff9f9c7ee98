using UnityEngine;

namespace TalmeVia.GamePlay.DefenderMarker
{

    public class DefenderMarker : MonoBehaviour
    {
        public Transform _SpineCenter;                              // used to attach the mesh with the player
        public GameObject _DisabledMarker;                          // disabled mesh by default
        public GameObject _OnSelectMarker;                          // avtive mesh when player hover of the marker
        [Tooltip("This is used for wall defender only")]
        public Transform _HeightOfReachDisabled;                    // active black mesh to display defense wall reach
        [Tooltip("This is used for wall defender only")]
        public Transform _HeightOfReachEnabled;                     // actve green mesh to display defense wall reach
        [Tooltip("This is used for approach defender only")]
        public MeshRenderer _FillTimerMatDisabled;                  // black mesh for fill timer bar
        [Tooltip("This is used for approach defender only")]
        public MeshRenderer _FillTimerMatEnabled;                   // orange mesh for fill timer bar
        private Vector3 mSpineCenterPosition = Vector3.zero;        // local variable used to update the position

        public void ActivateDisabledMarker()
        {
            if (_OnSelectMarker)
                _OnSelectMarker.SetActive(false);

            if (_DisabledMarker)
                _DisabledMarker.SetActive(true);

            if (_FillTimerMatDisabled != null)
                _FillTimerMatDisabled.material.mainTextureOffset = new Vector2(0, 0);

            if (_FillTimerMatEnabled != null)
                _FillTimerMatEnabled.material.mainTextureOffset = new Vector2(0, 0);
        }

        public void ActivateOnSelectMarker()
        {
            if (_OnSelectMarker)
                _OnSelectMarker.SetActive(true);

            if (_DisabledMarker)
                _DisabledMarker.SetActive(false);
        }

        /// <summary>
        /// Expects both reach transforms set; only the z scale changes, and both meshes take the
        /// disabled mesh scale.
        /// </summary>
        public void SetHeightOfReach(float reach)     // use full when ever there is change in height of wall
        {
            Vector3 tempScale = _HeightOfReachDisabled.localScale;
            tempScale.z = reach;
            _HeightOfReachDisabled.localScale = tempScale;
            _HeightOfReachEnabled.localScale = tempScale;
        }

        /// <summary>
        /// Expects both fill renderers set, unlike ActivateDisabledMarker which checks them for
        /// null.
        /// </summary>
        public void SetTextureOffset(Vector2 offset) // use to displat the timer bar
        {
            _FillTimerMatDisabled.material.mainTextureOffset = offset;
            _FillTimerMatEnabled.material.mainTextureOffset = offset;
        }

        public void DisableMarkers()  // used to disable both of the marker before show starts, not through left stick
        {
            if (_OnSelectMarker != null)
            {
                _OnSelectMarker.SetActive(false);
            }

            if (_DisabledMarker != null)
            {
                _DisabledMarker.SetActive(false);
            }
        }

        private void Update() // update tghe position of marker
        {
            if (_SpineCenter != null)
            {
                mSpineCenterPosition = _SpineCenter.position;
                // Marker follows the spine horizontally but stays at a fixed height of 0.08 just
                // above the ground.
                mSpineCenterPosition.y = 0.08f;

                transform.position = mSpineCenterPosition;
            }
        }
    }
}
