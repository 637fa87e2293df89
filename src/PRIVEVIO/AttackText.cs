/*
 * Floats a text mesh along its up axis by moveDistance over destroyIn seconds, fading its alpha to
 * zero in the second half, then destroys its own game object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIVEVIO
{
    public class AttackText : MonoBehaviour
    {
        public TextMesh text;
        public float destroyIn = 1;
        public float moveDistance = 50;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(Move());
        }

        IEnumerator Move()
        {
            var start = transform.position;
            var end = start + transform.up * moveDistance;

            var startColor = text.color;
            var endColor = new Color(startColor.r, startColor.g, startColor.b, 0);

            var t = 0f; while (t <= 1f)
            {
                transform.position = Vector3.Lerp(start, end, t);

                // The fade remaps t from 0.5–1 to 0–1, so t = 0.75 leaves alpha at half its
                // starting value.
                if (t > 0.5f) text.color = Color.Lerp(startColor, endColor, ((t - 0.5f) / 0.5f));

                yield return null; t += Time.deltaTime / destroyIn;
            }

            Destroy(gameObject);
        }
    }
}
