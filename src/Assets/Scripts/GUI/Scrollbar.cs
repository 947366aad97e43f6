using UnityEngine;

/// <summary>
/// Attached to the scrollbar itself, so the BoxCollider can manipulate the scrollbar.
/// </summary>
public class Scrollbar : MonoBehaviour
{
	/// <summary>
	/// The scroll bar's max height.
	/// </summary>
	private const float StartHeight = 3.67f;
	
	/// <summary>
	/// The scroll bar's min height.
	/// </summary>
    private const float EndHeight = -4.1f;
	
	/// <summary>
	/// The scroll list for this scroll bar.
	/// </summary>
    public UIScrollList ScrollList;
	
	/// <summary>
	/// The scroll bar's transform, for ease of access.
	/// </summary>
    private Transform scrollbarTransform;
    private Vector3 initialPosition;
	
	/// <summary>
	/// Sets up for the rest of the scroll bar's operation.
	/// </summary>
    void Awake()
    {
        this.scrollbarTransform = this.transform;
        float ratio = (float)Screen.width / (float)Screen.height;
        Vector3 localPosition = scrollbarTransform.parent.localPosition;
        // The parent's x was laid out for a 3:2 screen; on 16:9 (about 1.78) x is multiplied by
        // about 1.19.
        localPosition.x *= ratio / 1.5f; // 3:2 or 1.5
        // This scaled position is what re-enabling restores.
        this.initialPosition = localPosition;
        scrollbarTransform.parent.localPosition = localPosition;
    }

	/// <summary>
	/// Call this on another object to enable or disable the scroll bar.  This allows for automatic enabling and disabling
	/// of the scroll bar object without public enable/disable methods on the scroll bar.
	/// </summary>
	/// <param name='isEnabled'>
	/// Whether to enable the scroll bar.
	/// </param>
    public void SetIsEnabled(bool isEnabled)
    {
        // A disabled component also stops getting Update, so the bar stops following the list.
        this.enabled = isEnabled;
		
        Vector3 localPosition = this.initialPosition;
        if (!isEnabled)
        {
            localPosition = scrollbarTransform.parent.localPosition;
            // Only x is moved off-screen; y and z keep their current values.
            localPosition.x = 1000.0f;
        }

        scrollbarTransform.parent.localPosition = localPosition;
    }

	/// <summary>
	/// Handles the maintenance of the scroll bar.
	/// </summary>
    void Update()
    {
        float position = this.ScrollList.ScrollPosition;
        Vector3 localPosition = scrollbarTransform.localPosition;
        // ScrollPosition 0 maps to 3.67 and 1 maps to -4.1, so 0.5 gives about -0.215.
        localPosition.y = Scrollbar.StartHeight + position * (Scrollbar.EndHeight - Scrollbar.StartHeight);
        scrollbarTransform.localPosition = localPosition;
    }
}
