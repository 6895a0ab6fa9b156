/*
 * Pads a RectTransform's bottom and top by the screen's safe-area insets, converted to canvas
 * units.
 */
using UnityEngine;

public class SafeZoner : MonoBehaviour
{
	void Awake ()
	{
		var safeArea = Screen.safeArea;
		var screenHeight = (float)Screen.height;
		var screenWidth = (float)Screen.width;
		
		var rectTransform = GetComponent<RectTransform>();
		var canvas = GetComponentInParent<Canvas>();
		
		var safeAreaOffsetMin = safeArea.y;
		// Top inset is what remains above the safe area. For example, with a 2436 height, y of 102
		// and safe height of 2202, it is 132. At scale factor 3, the insets become 34 at the
		// bottom and 44 at the top.
		var safeAreaOffsetMax = Mathf.Clamp(screenHeight - safeArea.height - safeAreaOffsetMin, 0, screenHeight);

		safeAreaOffsetMin /= canvas.scaleFactor; 
		safeAreaOffsetMax /= canvas.scaleFactor;

		rectTransform.offsetMin = new Vector2 (rectTransform.offsetMin.x, safeAreaOffsetMin);
		rectTransform.offsetMax = new Vector2 (rectTransform.offsetMax.x, -safeAreaOffsetMax);
	}
}
