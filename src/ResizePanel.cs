using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drag handle that resizes its parent RectTransform within minSize..maxSize and re-lays out the
/// tagged buttons in the scroll content.
/// </summary>
public class ResizePanel : MonoBehaviour, IPointerDownHandler, IDragHandler
{
	public NewCameraMover cameraMover;
	public GameObject typePanel;
	public GridLayoutGroup gridLayoutGroup;
	public RectTransform scrollContentRectTrans;
	public GameObject[] myButtons;
	public Vector2 buttonSize;
	public Vector2 minSize;
	public Vector2 maxSize;
	public Transform childAnchor;
    public GameObject parentObject;
    public string myTag;
    public Vector3 myMinimumPosition;
    public int topEmptySpace, sideEmptySpace;
    public bool adjustMaxSize;



    private RectTransform rectTransform;
	private Vector2 currentPointerPosition;
	private Vector2 previousPointerPosition;

    private void Awake()
    {
        // The component sits on a handle child; the parent panel is what gets resized and raised.
        rectTransform = transform.parent.GetComponent<RectTransform>(); // handle on the parent object
        UpdateScaleLimits();
    }
    public void UpdateScaleLimits()
    {
        // Max size is screen size minus margins, divided by UI scale to get canvas units; screen
        // 1080 wide, margin 80, scale 0.5 gives 2000.
        Vector2 screenMaxSize = new Vector2((Screen.width - sideEmptySpace) / cameraMover.dataController.playerSettings.masterUiScale, (Screen.height - topEmptySpace) / cameraMover.dataController.playerSettings.masterUiScale);
        if(adjustMaxSize)
        {
            maxSize = screenMaxSize;
        }
    }
    public void OnPointerDown(PointerEventData data)
	{
		rectTransform.SetAsLastSibling(); //Brings the panel to the front 
		// Stores the press point in the panel's local space as the base for the first drag delta.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, data.position, data.pressEventCamera, out previousPointerPosition);
	}
	private void LateUpdate()
	{
		if (rectTransform == null) { return; }

		if(childAnchor != null) //The red dot that follows the ResizePanel around the screen
		{
			Vector2 anchorMargin= rectTransform.localPosition;
			Vector2 panelSize= rectTransform.sizeDelta;
			// Keeps the anchor at the panel's right edge at the same height.
			Vector2 newPositon = new Vector2(anchorMargin.x + panelSize.x, rectTransform.localPosition.y);
			childAnchor.localPosition = newPositon;
		}

        if ((parentObject != null) && (!parentObject.activeSelf))
        {
            // While parentObject is inactive the panel is held at myMinimumPosition every frame.
            rectTransform.SetPositionAndRotation(myMinimumPosition, Quaternion.identity);
        }
    }
    public void OnDrag(PointerEventData data)//this is calling the grid refresh for the grid on scrolRect
    {
        if (rectTransform == null) { return; }
        Vector2 sizeDelta = rectTransform.sizeDelta;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, data.position, data.pressEventCamera, out currentPointerPosition);
        // The delta since the last event is added to the size; previousPointerPosition is updated
        // after, so deltas never accumulate twice.
        Vector2 resizeValue = currentPointerPosition - previousPointerPosition;
        sizeDelta += new Vector2(resizeValue.x, resizeValue.y);
        sizeDelta = new Vector2(
            Mathf.Clamp(sizeDelta.x, minSize.x, maxSize.x),
            Mathf.Clamp(sizeDelta.y, minSize.y, maxSize.y)
            );

        rectTransform.sizeDelta = sizeDelta;
        previousPointerPosition = currentPointerPosition;

        
         myButtons = GameObject.FindGameObjectsWithTag(myTag);
        
        // Rows that fit = whole cells in the height, at least one; columns = buttons / rows, rounded
        // up. 30 buttons, height 350, cell 100 gives 3 rows and 10 columns.
        int columnCount = Mathf.CeilToInt(myButtons.Length / Mathf.Max(1f, Mathf.Floor(sizeDelta.y / gridLayoutGroup.cellSize.y)));// Based on the height of the window, how many buttons can I fit in the window horizontally

        float newContentWidth = gridLayoutGroup.cellSize.x * columnCount; // Cell.x cell size of the buttons
        float newContentHeight = sizeDelta.y; 
        Vector2 newContentSize = new Vector2(newContentWidth, newContentHeight);
       
        scrollContentRectTrans.sizeDelta = newContentSize;

        // Top padding is added when the content is at least as wide as the panel.
        if(newContentWidth >= sizeDelta.x)
        {
            gridLayoutGroup.padding.top= 20; 
        }
        else
        {
            gridLayoutGroup.padding.top = 0;
        }

    }
}
