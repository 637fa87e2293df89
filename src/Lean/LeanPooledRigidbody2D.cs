using UnityEngine;

namespace Lean
{
    /// <summary>This component clears the Rigidbody2D physics state when the pooled GameObject is despawned.</summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class LeanPooledRigidbody2D : MonoBehaviour
    {
        protected virtual void OnSpawn()
        {

        }

		/// <summary>
		/// Clears linear velocity and the scalar 2D spin, so a reused object starts at rest.
		/// </summary>
		protected virtual void OnDespawn()
		{
			var body = GetComponent<Rigidbody2D>();
			
			body.velocity = Vector2.zero;
			body.angularVelocity = 0.0f;
		}
    }
}
