using System.Collections;
using UnityEngine;

namespace PRIVEVIO
{
    /// <summary>
    /// Base of every object on the board. It enters GameManager.tileObjectList when it starts, and
    /// UpdateFOV then shows or hides it by the lightmap at gridPosition.
    /// </summary>
    public class TileObject : MonoBehaviour
    {
        /// <summary>
        /// The number the next TileObject to start takes; GameManager.InitGame resets it each level.
        /// </summary>
        public static int INDEX;
        [HideInInspector] public int index;

        public Coord gridPosition;
        public bool isVisible;
        [HideInInspector] public bool isMovingObject;

        /// <summary>
        /// Set on the prefab. A TileObject added at run time starts with none, as Unity's serializer
        /// would give it an empty array.
        /// </summary>
        public Renderer[] meshRenderers = new Renderer[0];

        protected virtual void Start()
        {
            index = INDEX++;
            isMovingObject = this is MovingObject;
            GameManager.instance.tileObjectList.Add(this);
        }

        public void UpdateLighting()
        {
            // An enemy destroyed by the scroll of vengeance stays in tileObjectList until the level
            // ends, because MovingObject's OnDestroy hides the one below; it is skipped here.
            if (this == null)
                return;

            if (GameManager.instance.lightmap[gridPosition.x, gridPosition.y] > 0f)
                SetVisible();
            else
                SetInvisible();
        }

        protected virtual void SetVisible()
        {
            isVisible = true;
            SetRenderersEnabled(true);
        }

        protected virtual void SetInvisible()
        {
            isVisible = false;
            SetRenderersEnabled(false);
        }

        private void SetRenderersEnabled(bool enabledState)
        {
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i] != null)
                    meshRenderers[i].enabled = enabledState;
            }
        }

        /// <summary>
        /// Takes meshRenderers afresh from the object and its active children, so an item just put
        /// in a hand takes its holder's damage flash, critical material and visibility.
        /// </summary>
        public void Initialize()
        {
            meshRenderers = GetComponentsInChildren<Renderer>();
        }

        public void RemoveFromTileList()
        {
            GameManager.instance.tileObjectList.Remove(this);
        }

        /// <summary>
        /// Flashes the damage material, then puts the normal one back and checks for critical health.
        /// </summary>
        protected void Damage()
        {
            StartCoroutine(ShowDamage());
        }

        private IEnumerator ShowDamage()
        {
            SetMaterial(GameManager.instance.damageMaterial);
            yield return new WaitForSeconds(0.125f);
            SetMaterial(GameManager.instance.normalMaterial);
            IsCritical();
        }

        private void SetMaterial(Material material)
        {
            for (int i = 0; i < meshRenderers.Length; i++)
            {
                if (meshRenderers[i] != null)
                    meshRenderers[i].material = material;
            }
        }

        protected virtual bool IsCritical()
        {
            return false;
        }

        // A picked-up item's container or a cleared tile leaves the list, so UpdateFOV never
        // touches it.
        private void OnDestroy()
        {
            RemoveFromTileList();
        }
    }
}
