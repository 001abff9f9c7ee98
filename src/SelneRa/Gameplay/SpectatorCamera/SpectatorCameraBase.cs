/*
 * Base for spectator cameras that places and turns the attached Camera's transform with
 * inspector-set offsets applied, in world or local space. The rotation setters snap, while
 * LookRotation blends a fixed fraction toward its target on each call, so callers run it every
 * frame to ease the turn.
 */
using UnityEngine;

namespace SelneRa.Gameplay.SpectatorCamera
{
    [RequireComponent(typeof(Camera))]
    public class SpectatorCameraBase : MonoBehaviour
    {
        public float _MovementSpeed;
        public float _LookAtSpeed;

        public Vector3 _PositionOffset = Vector3.zero;
        public Vector3 _RotationOffset = Vector3.zero;

        public virtual bool pControl
        {
            // Toggles the behaviour itself, so switching it off also halts Update in subclasses.
            get { return enabled; }
            set { enabled = value; }
        }

        public virtual void SetPosition(Vector3 position, bool worldPos = true)
        {
            // x and z are shifted by the offset but y is replaced by it, e.g. position (3, 7, 2)
            // with offset (1, 5, 0) gives (4, 5, 2).
            position.x += _PositionOffset.x;
            position.z += _PositionOffset.z;
            position.y = _PositionOffset.y;

            if (worldPos)
            {
                transform.position = position;
            }
            else
            {
                transform.localPosition = position;
            }
        }

        public virtual void SetRotation(Vector3 rotation, bool worldCoord = true)
        {
            rotation += _RotationOffset;
            if (worldCoord)
            {
                transform.rotation = Quaternion.Euler(rotation);
            }
            else
            {
                transform.localRotation = Quaternion.Euler(rotation);
            }
        }

        public virtual void SetRotation(Quaternion quaternionRotation, bool worldCoord = true)
        {
            // The offset is added in Euler degrees, so the incoming quaternion is turned into
            // eulerAngles first.
            quaternionRotation = Quaternion.Euler(_RotationOffset + quaternionRotation.eulerAngles);
            if (worldCoord)
            {
                transform.rotation = quaternionRotation;
            }
            else
            {
                transform.localRotation = quaternionRotation;
            }
        }

        public virtual void LookRotation(Quaternion lookRotation, bool worldCoord = true)
        {
            lookRotation = Quaternion.Euler(_RotationOffset + lookRotation.eulerAngles);
            if (worldCoord)
            {
                // _LookAtSpeed is a Lerp fraction per call, not a rate: 0 never turns, 1 snaps,
                // 0.1 covers a tenth of the remaining angle each call, whatever the frame time.
                transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, _LookAtSpeed);
            }
            else
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, lookRotation, _LookAtSpeed);
            }
        }
    }
}
