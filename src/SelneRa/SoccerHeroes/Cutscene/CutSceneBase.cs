/*
 * Base for loaded cutscene prefabs: subclasses implement Run with untyped parameters, Delete
 * destroys the object and ParentTo moves its transform.
 */
using UnityEngine;

namespace SelneRa.SoccerHeroes.Cutscene {
    public abstract class CutSceneBase : MonoBehaviour {
        public abstract void Run(params object[] parameters);

        public virtual void Delete()
        {
            Destroy(gameObject);
        }

        public virtual void ParentTo(Transform parent) {
            gameObject.transform.parent = parent;
        }
    }
}
