/*
 * Floating percentage label. Show activates it at a 2D point and moves it up one unit while it
 * fades to transparent, and the finishing callback DelayeDestroy restores the colour and destroys
 * the object.
 */
using Holoville.HOTween;
using TMPro;
using UnityEngine;
using Ixtefen;

public class DamageText : MonoBehaviour {
    public TextMeshPro text;
    Color originalColor = Color.white;
	void Awake() {
        originalColor = text.color;
	}

    public void Show(Vector2 position, float power)
    {
        gameObject.SetActive(true);
        transform.position = new Vector3(position.x, position.y, -0.1f);
        // Shows the excess over 100, so 150 shows as "50%" and 80 as "-20%".
        text.text = (power - 100).ToString() + "%";
        Utils.ShowUpAndFadeAnim(text, new Color(originalColor.r,originalColor.g,originalColor.b,0),DelayeDestroy,transform, transform.position + Vector3.up);
    }
    public void DelayeDestroy()
    {
        transform.gameObject.SetActive(false);
        text.color = originalColor;
        Object.Destroy(gameObject);
    }
}
