/*
 * Moves an object's local y position or its x and y scale along a sine wave around the value read
 * in Start. Each frame, Update computes sin(timer·2π/period)·magnitude/100. Each time the wave
 * turns from negative to zero or positive, it draws a new period and magnitude within their random
 * ranges and restarts the timer, so successive cycles differ slightly.
 */
using UnityEngine;

namespace PRIVEVIO
{
	public class Sine : MonoBehaviour
	{
		public enum MovementOptions { Vertical, Size };
		public MovementOptions movement;
		public bool activated = true;
		public float period = 2f;
		public float periodRandom = 0.5f;
		public float magnitude = 30f;
		public float magnitudeRandom = 5f;
		private float periodMultiplier;
		private float magnitudeMultiplier;
		private float originalPeriod;
		private float originalMagnitude;

		private float currentTimer;
		private float originalValue;
		private float currentValue;
		private float previousValue;


		void Start()
		{
			periodMultiplier = 2 * Mathf.PI / period;
			// Magnitude is in hundredths: 30 gives 0.3, which means 0.3 units of height or a 30%
			// size change.
			magnitudeMultiplier = magnitude * 0.01f;
			originalPeriod = period;
			originalMagnitude = magnitude;
			if (movement == MovementOptions.Vertical)
			{
				originalValue = transform.localPosition.y;
			}
			else if (movement == MovementOptions.Size)
			{
				originalValue = transform.localScale.x;
			}
		}

		// Update is called once per frame
		void Update()
		{
			if (activated)
			{
				currentValue = Mathf.Sin(currentTimer * periodMultiplier) * magnitudeMultiplier;

				// Unity's Mathf.Sign returns 1 for zero, so this fires once per cycle as the value
				// leaves the negative half. Resetting the timer there avoids a jump, since sin(0)
				// is 0 under any new period. The random extras only add: the period ranges from
				// originalPeriod to originalPeriod + periodRandom.
				if (Mathf.Sign(previousValue) != Mathf.Sign(currentValue) && Mathf.Sign(currentValue) > 0)
				{
					if (periodRandom > 0)
					{
						period = originalPeriod + Random.Range(0f, periodRandom);
						periodMultiplier = 2 * Mathf.PI / period;
					}
					if (magnitudeRandom > 0)
					{
						magnitude = originalMagnitude + Random.Range(0f, magnitudeRandom);
						magnitudeMultiplier = magnitude * 0.01f;
					}
					currentTimer = 0;
					currentValue = Mathf.Sin(currentTimer * periodMultiplier) * magnitudeMultiplier;
				}
				if (movement == MovementOptions.Vertical)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, originalValue + currentValue, transform.localPosition.z);
				}
				else if (movement == MovementOptions.Size)
				{
					// Scales relative to the starting x scale: with originalValue 1 and
					// currentValue 0.3, both x and y become 1.3, and z is kept.
					transform.localScale = new Vector3(originalValue + (currentValue * originalValue), originalValue + (currentValue * originalValue), transform.localScale.z);
				}
				previousValue = currentValue;
				currentTimer += Time.deltaTime;
			}
		}
	}
}
