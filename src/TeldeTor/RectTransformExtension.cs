/*
 * Computes a RectTransform's screen rectangle with y measured from the top of the screen.
 */
using UnityEngine;

namespace TeldeTor{
	public static class RectTransformExtension  {

		public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas) {
			var corners = new Vector3[4];
			var result = new Vector3[2];

			rectTransform.GetWorldCorners(corners);

			// Camera and world-space canvases project through the canvas camera; overlay canvases
			// pass null, because their world coordinates already are screen pixels.
			if (canvas.renderMode == RenderMode.ScreenSpaceCamera ||
			    canvas.renderMode == RenderMode.WorldSpace)
			{
				result[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[1]);
				result[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[3]);
			}
			else
			{
				result[0] = RectTransformUtility.WorldToScreenPoint(null, corners[1]);
				result[1] = RectTransformUtility.WorldToScreenPoint(null, corners[3]);
			}

			// Flips y so that the top-left corner (corners[1]) becomes the origin and the size
			// comes out positive.
			result[0].y = Screen.height - result[0].y;
			result[1].y = Screen.height - result[1].y;

			return new Rect(result[0], result[1] - result[0]);
		}

	}
}
