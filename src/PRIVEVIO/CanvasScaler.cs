using UnityEngine;

namespace PRIVEVIO
{
	[ExecuteInEditMode]
	public class CanvasScaler : MonoBehaviour
    {
		public RectTransform canvasTransform;

		private float _prevRatio;

		void Update()
		{
			// only resize when a canvas is assigned
			if (canvasTransform != null)
			{
				// track changes to screen ratio and avoid any per-frame allocations
				float ratio = (float)Screen.width / Screen.height;
				// An exact float compare is enough here, since the ratio only changes when the
				// screen size does.
				if (ratio != _prevRatio)
				{
					// recalculate canvas size
					float halfViewHeight = Camera.main.orthographicSize;
					// Sizes the canvas to the ortho camera view, which is twice orthographicSize
					// tall; size 5 at 16:9 gives about 17.8 by 10.
					canvasTransform.sizeDelta = new Vector2(halfViewHeight * 2 * ratio, halfViewHeight * 2);

					_prevRatio = ratio;
				}
			}
		}
	}
}
