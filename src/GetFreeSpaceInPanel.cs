using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GetFreeSpaceInPanel : MonoBehaviour {

	private Text text;

	public bool sizeToParent = true;
	public int textSize = 30;

	void Start () {
		
	}

    /// <summary>
    /// Sizes this element to the width its siblings leave free in the parent. When the preferred
    /// width doesn't fit, the font falls back to the size chosen by best fit.
    /// </summary>
    public void GetFreeSpace(){
		RectTransform parent = transform.parent as RectTransform;
		RectTransform rect = transform as RectTransform;
		if(parent == null)
			return;
		//width can be taken from any UI component, that has width, like width of the button etc.
		float width = parent.rect.width;
		for(int i = 0; i < parent.childCount; i++)
		{
			RectTransform child = parent.GetChild(i) as RectTransform;
			if(child.transform != transform)
			{
				width -= child.rect.width;
			}
		}
 
		// In edit mode Awake may not have run, so the Text is looked up on every call.
		if(!Application.isPlaying) 
		{
			text = GetComponent<Text>();
		}
		if(text != null) 
		{
			text.fontSize = textSize;
		}
		float prefWidth = LayoutUtility.GetPreferredWidth(rect);
		// here you can set the height manually, or take from where you want, 
		// like height of the parent panel, or just use ignorelayout component
		float height = sizeToParent ? parent.rect.height : LayoutUtility.GetPreferredHeight(rect); 
		rect.sizeDelta = new Vector2(prefWidth > width ? width : prefWidth, height);
		if(prefWidth > width && text != null) {
			text.fontSize = text.cachedTextGenerator.fontSizeUsedForBestFit;
		}
	}

	private void Awake() {
		text = GetComponent<Text>();
	}

	// Update is called once per frame
	void Update () {
		// Because of ExecuteInEditMode this runs every frame in the editor as well as in play.
		GetFreeSpace();
	}
}
