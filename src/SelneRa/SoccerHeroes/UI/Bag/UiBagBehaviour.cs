using UnityEngine;
using UnityEngine.Events;

namespace SelneRa.SoccerHeroes.UI.Bag {
    /// <summary>
    /// Bag behavior.
    /// </summary>
    public class UiBagBehaviour : MonoBehaviour {
        public delegate void OnBagAnimDone();
        public delegate void OnBagAnimOut();

        /// <summary>
        /// Slot bag gameobject.
        /// </summary>
        public GameObject _SlotBag;

        /// <summary>
        /// Standard bag gameobject.
        /// </summary>
        public GameObject _StandardBag;

        /// <summary>
        /// Animation parameter to follow.
        /// </summary>
        public string _AnimParameterId = "CurrentState";

        /// <summary>
        /// Trigger on In animation.
        /// </summary>
        public int _In;

        /// <summary>
        /// Idle animation.
        /// </summary>
        public int _Idle;

        /// <summary>
        /// On first click of the bag.
        /// </summary>
        public int _FirstClick;

        /// <summary>
        /// On follow through clicks of the bag.
        /// </summary>
        public int _ClickFollowThrough;

        /// <summary>
        /// Out animation.
        /// </summary>
        public int _Out;

        /// <summary>
        /// Animator to play.
        /// </summary>
        public Animator _Animator;

        /// <summary>
        /// The on bag animation done.
        /// </summary>
        public OnBagAnimDone OnBagAnimationDone;

        /// <summary>
        /// The on hide.
        /// </summary>
        public OnBagAnimOut OnHide;

        /// <summary>
        /// Standard bag renderer component.
        /// </summary>
        public Renderer _StandardBagRenderer;

        /// <summary>
        /// Slot bag Renderer component.
        /// </summary>
        public Renderer _SlotBagRenderer;
        
        /// <summary>
        /// Current State.
        /// </summary>
        private int mCurrentState;

        /// <summary>
        /// Current Animate state info.
        /// </summary>
        private AnimatorStateInfo pCurrentStateInfo {
            // Reads base layer 0 only; states on other layers are not tracked.
            get { return _Animator.GetCurrentAnimatorStateInfo(0); }
        }

        /// <summary>
        /// Bool value to see if event were broaadcast. 
        /// </summary>
        private bool mBroadcastedAnimDoneEvent;

        /// <summary>
        /// Start script execution.
        /// </summary>
        private void Start() {
            // Starts with the In state; Update moves it to Idle when In finishes.
            mCurrentState = _In;
            if (_Animator != null) {
                _Animator.SetInteger(_AnimParameterId, mCurrentState);
            }

            if (transform.parent != null) {
                // Detaches to the scene root so parent transforms and deactivation no longer
                // affect the bag.
                transform.parent = null;
            }
        }

        /// <summary>
        /// Show the bag.
        /// </summary>
        /// <param name="isSlotBag">True for Slot bag type.</param>
        public void ShowBag(bool isSlotBag = false) {
            _SlotBag.SetActive(isSlotBag);
            _StandardBag.SetActive(!isSlotBag);
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Update script execution.
        /// </summary>
        public void Update() {
            if (_Animator != null) {
                // The Idle switch happens only while the tracked state is still In, so In is not
                // restarted once the state has changed.
                if (mCurrentState == _In && pCurrentStateInfo.IsName("In"))
                {
                    if (pCurrentStateInfo.normalizedTime >= 1f) {
                        SetAnimatorState(_Idle);
                    }
                }
                else if (pCurrentStateInfo.IsName("Out")) {
                    if (pCurrentStateInfo.normalizedTime >= 1f) {
                        if (OnHide != null)
                            OnHide();
                        // OnHide runs before the object is disabled, while Update is still
                        // running.
                        this.gameObject.SetActive(false);
                    }
                }
                else if (pCurrentStateInfo.IsName("Default_State")) {
                    // Back in the default state, the click event is reset so the next click can
                    // broadcast again.
                    mBroadcastedAnimDoneEvent = false;
                }
                else if (pCurrentStateInfo.IsName("Click") || pCurrentStateInfo.IsName("OnClick"))
                {
                    // Fires at 60 percent of the click animation, once per click, guarded by the
                    // flag.
                    if (pCurrentStateInfo.normalizedTime >= 0.6f) {
                        if (!mBroadcastedAnimDoneEvent) {
                            mBroadcastedAnimDoneEvent = true;

                            if (OnBagAnimationDone != null) OnBagAnimationDone();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On mouse down.
        /// </summary>
        public void OnMouseDown() {
        }

        /// <summary>
        /// Set animator state.
        /// </summary>
        /// <param name="inState">In state.</param>
        public void SetAnimatorState(int inState) {
            if (_Animator != null) {
                // Fires the Reset trigger before the new state value so the animator leaves its
                // current state.
                _Animator.SetTrigger("Reset");
                _Animator.SetInteger(_AnimParameterId, inState);
                mCurrentState = inState;
            }
        }

        /// <summary> Set the material for a specific bag type.
        /// </summary>
        /// <param name="inBagId">Bag id.</param>
        /// <param name="isSlotBag">If set to <c>true</c> in slot bag.</param>
        public void SetBagTexture(string inBagId, bool isSlotBag){
            // The material comes from the controller lookup by bag id; only the renderer for the
            // chosen bag type changes.
            Material playerBagMat = UIBagController.Get3DBagMaterialFor(inBagId);

            if(isSlotBag == false)
            {
                _StandardBagRenderer.material = playerBagMat;
            }
            else
            {
                _SlotBagRenderer.material = playerBagMat;
            }
        }
    }
}
