/*
 * Moves a head graphic to the current fill edge of a filled Image every frame, in edit mode too,
 * adding a fixed offset. The fill edge is measured from the bar's horizontal centre, and only the
 * x position follows the fill.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour
{
	[SerializeField]
	Graphic _head = null;

    [SerializeField]
    Image progressBar = null;

    [SerializeField]
    Vector2 offset;
	
	void Update()
	{
        UpdateHeadPosition();
	}

    private void UpdateHeadPosition()
    {
        if (_head != null && progressBar != null)
        {
            var offset = GetFillOffset();
            // The local variable shadows the serialized field, so this.offset is the inspector
            // offset and offset is the fill position.
            _head.transform.localPosition = new Vector3(offset.x + this.offset.x, offset.y + this.offset.y, 0);
        }
    }

    Vector2 GetFillOffset()
    {
        // For example, a width of 200 and a fill of 0.25 give 50 − 100 = −50. The y component
        // stays 0, so vertical placement comes only from the serialized offset.
        return new Vector2()
        {
            x = progressBar.rectTransform.rect.width * progressBar.fillAmount - progressBar.rectTransform.rect.width * 0.5f,
        };
    }

    public void ForceUpdateHeadPosition()
    {
        UpdateHeadPosition();
    }

	public Graphic head {
		get { return _head; }
	}
}
