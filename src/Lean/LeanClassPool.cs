using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
	/// <summary>
	/// One static cache per T, shared by every caller. Spawn returns null when nothing fits, so
	/// callers must create their own instance then.
	/// </summary>
	public static class LeanClassPool<T>
	where T : class
	{
		static List<T> cache = new List<T>();

		public static T Spawn()
		{
			return Spawn(null, null);
		}

		public static T Spawn(System.Action<T> onSpawn)
		{
			return Spawn(null, onSpawn);
		}

		public static T Spawn(System.Predicate<T> match)
		{
			return Spawn(match, null);
		}

		// Spawn an instance. You can use the onSpawn delegate to perform actions on the returned instance.
		public static T Spawn(System.Predicate<T> match, System.Action<T> onSpawn)
		{
			// Without a match, the last entry is taken, which is LIFO with cheap removal. With a
			// match, the first hit is taken. An empty cache yields -1 and therefore null.
			int index = match != null ? cache.FindIndex(match) : cache.Count - 1;

			if (index >= 0)
			{
				var instance = cache[index];

				cache.RemoveAt(index);

				// onSpawn runs only on a reused instance.
				if (onSpawn != null) onSpawn(instance);

				return instance;
			}

			return null;
		}

		public static void Despawn(T instance)
		{
			Despawn(instance, null);
		}

		// Despawn the instance. You can use the onDespawn delegate to perform actions on the instance before it is cached.
		public static void Despawn(T instance, System.Action<T> onDespawn)
		{
			// Null is ignored. There is no duplicate check, so despawning an instance twice caches
			// it twice.
			if (instance != null)
			{
				if (onDespawn != null) onDespawn(instance);

				cache.Add(instance);
			}
		}
	}

	/// <summary>This component clears the Rigidbody physics state when the pooled GameObject is despawned.</summary>
	[RequireComponent(typeof(Rigidbody))]
	public class LeanPooledRigidbody : MonoBehaviour
	{
		protected virtual void OnSpawn()
		{

		}

		/// <summary>
		/// Clears motion so a reused object doesn't keep its previous velocity.
		/// </summary>
		protected virtual void OnDespawn()
		{
			var body = GetComponent<Rigidbody>();

			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
}
