/*
 * Spawns a visual effect where this object touches a collider whose physic material name equals
 * References.MaterialName. Collision and trigger contacts both compute a world point and call
 * Generate. Generate starts an asynchronous load of References.BundlePath and carries the point
 * and rotation in the load's user data. OnPrefabLoaded unpacks them once the load completes, and
 * each matching contact starts its own load and its own instance.
 */
using UnityEngine;
using System.IO;

namespace SelneRa.VFX
{
    public class VFXCollision : MonoBehaviour
    {
        [System.Serializable]
        public class VFXReference
        {
            public string MaterialName;
            public string BundlePath;
        }

        public VFXReference References;

        private void OnCollisionEnter(Collision col)
        {
            PhysicMaterial material = col.collider.sharedMaterial;
            // Colliders without a shared physic material are ignored.
            if (material != null && material.name == References.MaterialName)
            {
                // The first contact point stands for the whole collision.
                Vector3 pos = col.contacts[0].point;
                Generate(References.BundlePath, pos, Quaternion.Euler(0, 0, 0));
            }
        }

        void OnTriggerEnter(Collider other)
        {
            PhysicMaterial material = other.sharedMaterial;
            if (material != null && material.name == References.MaterialName)
            {
                // Triggers give no contact points, so the point on the other collider's bounds
                // nearest to this object's position is used.
                Vector3 pos = other.ClosestPointOnBounds(transform.position);
                Generate(References.BundlePath, pos, Quaternion.Euler(0, 0, 0));
            }
        }

        private void Generate(string bundlepath, Vector3 position, Quaternion rotation)
        {
            // Index 0 holds the position and index 1 the rotation; OnPrefabLoaded casts them back
            // in that order.
            object[] inData = new object[2];
            inData[0] = position;
            inData[1] = rotation;

            ResourceManager.Load(bundlepath, OnPrefabLoaded,
                ResourceManager.ResourceType.Object, inData);
        }

        private void OnPrefabLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inUserData)
        {
            if (inEvent.Equals(ResourceEvent.COMPLETE))
            {
                Log(inUrl + " loaded");
                object[] data = inUserData as object[];
                string fileName = Path.GetFileName(inUrl);
                // The instance gets this transform as its parent argument and the loaded path's
                // file name as its name, then is placed at the stored world position and rotation.
                MonoBehaviour particle = Utilities.Instantiate<MonoBehaviour>(inObject, fileName, transform);
                particle.transform.position = (Vector3)data[0];
                particle.transform.rotation = (Quaternion)data[1];
            }
            else if (inEvent.Equals(ResourceEvent.ERROR))
            {
                LogError("ERROR!!! Failed to load the particle, " + inUrl);
            }
        }

        static void LogError(string message)
        {
            Debug.LogError("VFXParticleGenerator Log: " + message);
        }

        static void Log(string message, CGDebug.Mask mask = CGDebug.Mask.VFX)
        {
        }
    }
}
