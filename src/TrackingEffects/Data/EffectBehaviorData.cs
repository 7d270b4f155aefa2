using TrackingEffects.EffectBehaviors;
using UnityEngine;

namespace TrackingEffects.Data
{
    /// <summary>
    /// Data describing an effect behavior and the prefab it is created from
    /// </summary>
    public class EffectBehaviorData
    {
        /// <summary>
        /// Gets the resource path of the effect prefab
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Creates the effect behavior under the given parent and hands it this data
        /// </summary>
        /// <param name="parent">parent of the created effect</param>
        /// <param name="phaseCompletion">phase completion of the effect</param>
        /// <returns>The created effect behavior, or null if it could not be created</returns>
        public EffectBehaviorBase Create(Transform parent, IPhaseCompletion phaseCompletion)
        {
            // A null or empty path, a missing resource, or a prefab without an EffectBehaviorBase
            // gives null.
            EffectBehaviorBase effect = GenerateEffectFromPrefabPath(parent, Path);

            // give it its data
            if (effect != null)
            {
                // Data is set only on a created effect, so callers must check the result for null.
                effect.SetData(this, phaseCompletion);
            }

            return effect;
        }

        /// <summary>
        /// Gets a readable description of this data
        /// </summary>
        public override string ToString()
        {
            // Path may be null, and string.Format prints that as empty text.
            return string.Format("[EffectBehaviorData: Path={0}]", Path);
        }

        /// <summary>
        /// Loads the prefab at the given path and instantiates it under the given parent
        /// </summary>
        /// <param name="parent">parent of the created effect</param>
        /// <param name="prefabPath">resource path of the prefab</param>
        /// <returns>The effect behavior on the instantiated prefab</returns>
        private EffectBehaviorBase GenerateEffectFromPrefabPath(Transform parent, string prefabPath)
        {
            // nothing to load
            if (string.IsNullOrEmpty(prefabPath))
            {
                // Nothing is loaded for a missing path, so the caller receives null instead of an
                // error.
                return null;
            }

            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            if (prefab == null)
            {
                // A missing resource gives null here as well.
                return null;
            }

            // copy the prefab
            GameObject go = (GameObject)Object.Instantiate(prefab);
            // The parent may be null, which leaves the instance at the scene root.
            go.transform.parent = parent;
            // The local transform is reset so the effect sits exactly on its parent's origin.
            go.transform.MakeLocalIdentity();

            // This may be null when the prefab lacks an EffectBehaviorBase, even though the object
            // was still instantiated.
            return go.GetComponent<EffectBehaviorBase>();
        }
    }
}
