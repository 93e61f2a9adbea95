/*
 * Static helpers for Unity UI elements. getPosition turns a RectTransform into a rectangle
 * measured from the top. The other methods hide, show or tint buttons, input fields and images
 * through the first CanvasRenderer and Text found on the component's object or its children.
 * Hiding a button or input field disables the component, so it stops taking input, and makes its
 * renderer and text transparent; showing reverses this with caller-given colours.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class UIUtility {

	/// <summary>
	/// Moves from the element's centre to its top-left corner, with y counted downward from the
	/// screen height when refGameObject is null, and otherwise from the reference's rect height.
	/// For example, a 200x100 element at (300, 500) on an 800-high screen gives x 200, y 250, width
	/// 200 and height 100.
	/// </summary>
	public static Rect getPosition(GameObject gameObject, GameObject refGameObject){
		
		RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
		RectTransform parentRect;
		
		if (refGameObject == null) {
			return new Rect(rectTransform.position.x - rectTransform.rect.width*0.5f, Screen.height - rectTransform.position.y - rectTransform.rect.height*0.5f, rectTransform.rect.width, rectTransform.rect.height);
		}
		
		parentRect = refGameObject.GetComponent<RectTransform>();

		return new Rect(rectTransform.position.x - rectTransform.rect.width*0.5f, parentRect.rect.height - rectTransform.position.y - rectTransform.rect.height*0.5f, rectTransform.rect.width, rectTransform.rect.height);
	}

    public static void hideButton (Button button){
        button.enabled = false;
        button.GetComponentInChildren<CanvasRenderer>().SetAlpha(0f);
        button.GetComponentInChildren<Text>().color = Color.clear;
    }

    public static void showButton(Button button, Color color) {
        button.enabled = true;
        button.GetComponentInChildren<CanvasRenderer>().SetAlpha(1f);
        button.GetComponentInChildren<Text>().color = color;
    }

    /// <summary>
    /// Expects at least two Text components in hierarchy order; fewer than two throws.
    /// </summary>
    public static void hideInputField(InputField inputField) {
        inputField.enabled = false;
        inputField.GetComponentInChildren<CanvasRenderer>().SetAlpha(0f);
        Text[] texts = inputField.GetComponentsInChildren<Text>();
        texts[0].color = Color.clear;
        texts[1].color = Color.clear;
    }

    /// <summary>
    /// Colours texts[0] as the placeholder and texts[1] as the typed text, so the child order must
    /// match that pairing.
    /// </summary>
    public static void showInputField(InputField inputField, Color placeHolderColor, Color textColor) {
        inputField.enabled = true;
        inputField.GetComponentInChildren<CanvasRenderer>().SetAlpha(1f);
        Text[] texts = inputField.GetComponentsInChildren<Text>();
        texts[0].color = placeHolderColor;
        texts[1].color = textColor;
    }

    public static void changeButtonColoration(Button button, Color color) {
        button.GetComponentInChildren<CanvasRenderer>().SetColor(color);
    }

    public static void resetButtonColoration(Button button) {
        button.GetComponentInChildren<CanvasRenderer>().SetColor(Color.white);
    }

    public static void changeImageColoration(Image image, Color color) {
        image.GetComponentInChildren<CanvasRenderer>().SetColor(color);
    }

    public static void resetImageColoration(Image image) {
        image.GetComponentInChildren<CanvasRenderer>().SetColor(Color.white);
    }

    public static void hideImage(Image image) {
        image.GetComponentInChildren<CanvasRenderer>().SetAlpha(0f);
    }

    public static void showImage(Image image) {
        image.GetComponentInChildren<CanvasRenderer>().SetAlpha(1f);
    }

}
