/*
 * Tutorial text label. Init moves it to a 2D point and keeps its z, can move its direct child
 * sprites to a sorting layer, and shows the localized text for a term id; Show, Hide and InDestroy
 * toggle or remove the object.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class CNTutorialLable : MonoBehaviour {
    public TextMeshPro text;

    public void Show(string str)
    {
        text.text = str;
        gameObject.SetActive(true);
    }

    public void Init(Vector2 point, string textID, string sortingLayerName = null)
    {
        transform.position = new Vector3 (point.x,point.y,transform.position.z);

        if (!string.IsNullOrEmpty(sortingLayerName))
        {
            // Enumerating a Transform visits only its direct children, so deeper sprites keep
            // their sorting layer.
            foreach (Transform child in transform)
            {
                var spriteRenderer = child.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }

        Show(LocalizationManager.GetTermTranslation(textID));
    }

    public void InDestroy()
    {
        Destroy(gameObject);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
