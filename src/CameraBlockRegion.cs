/*
 * Pins one edge of the follow camera's ScrollBounds while an object is inside this trigger region.
 * On enter, the region edge nearest the object is found, and the matching bound is set to the
 * camera's current position, but only if that bound reaches past the edge. On exit, that recorded
 * bound is set back to ±10000.
 */
using UnityEngine;

public class CameraBlockRegion : MonoBehaviour {
    private FollowCameraScript cameraController;

    private enum Side {Left, Top, Right, Bottom, None};
    /// <summary>
    /// Holds the one side pinned by the latest enter that changed the bounds. Exit reads it and
    /// clears it, and an enter that changes nothing leaves it as it was.
    /// </summary>
    private Side changedSide = Side.None;
	// Use this for initialization
	void Start () {
        GameObject cameraTarget = GameObject.FindWithTag("MainCamera");
        cameraController = cameraTarget.GetComponent<FollowCameraScript>();
	}
	
    void OnTriggerEnter(Collider hit)
    {
        Logger.Log("enter!");
        Vector3 hitPos = hit.gameObject.transform.position;
        // bounds for region collider

        float cMinX = collider.bounds.min.x;
        float cMaxX = collider.bounds.max.x;
        float cMaxY = collider.bounds.max.y;
        float cMinY = collider.bounds.min.y;

        Rect v = cameraController.ScrollBounds;
        // This is the point on the region's box nearest the object, which for an object just
        // outside lies on the face it crossed. Example: box x 5..15, y 0..10 and object at (3,4)
        // give (5,4), so dxLeft 0, dxRight 10, dyTop 6, dyBottom 4, and the left branch runs.
        Vector3 closest = collider.ClosestPointOnBounds(hitPos);

        float dxLeft = Mathf.Abs(closest.x - cMinX);
        float dxRight = Mathf.Abs(closest.x - cMaxX);

        float dyTop = Mathf.Abs(closest.y - cMaxY);
        float dyBottom = Mathf.Abs(closest.y - cMinY);

        float minDx = Mathf.Min(dxLeft, dxRight);
        float minDy = Mathf.Min(dyTop, dyBottom);

        Debug.DrawLine(cameraController.transform.position, closest, Color.green, 2.0f);

        // Ties go to the vertical branch, and within a branch equal distances pick the right or
        // top side.
        if (minDx < minDy)
        {
            if (dxLeft < dxRight)
            {
                if (v.xMax > cMinX)
                {
                    v.xMax = cameraController.transform.position.x;
                    changedSide = Side.Left;
                }
            }
            else
            {
                if (v.xMin < cMaxX)
                {
                    v.xMin = cameraController.transform.position.x;
                    changedSide = Side.Right;
                }
            }
        } else
        {
            if (dyBottom < dyTop)
            {
                if (v.yMax > cMinY)
                {
                    v.yMax = cameraController.transform.position.y;
                    changedSide = Side.Bottom;
                }
            }
            else
            {
                if (v.yMin < cMaxY)
                {
                    v.yMin = cameraController.transform.position.y;
                    changedSide = Side.Top;
                }
            }
        }
        // Rect is a struct, so the edits to v take effect only when written back here.
        cameraController.ScrollBounds = v;
    }

    /// <summary>
    /// Only the side recorded on enter is reset, and only once; if enter changed nothing, no side
    /// is reopened.
    /// </summary>
    void OnTriggerExit(Collider hit)
    {
        Logger.Log("exit!");
        Rect v = cameraController.ScrollBounds;
        switch (changedSide)
        {
            case Side.Left:
                v.xMax = 10000f;
                break;
            case Side.Right:
                v.xMin = -10000f;
                break;
            case Side.Top:
                v.yMin = -10000f;
                break;
            case Side.Bottom:
                v.yMax = +10000f;
                break;
        }
        changedSide = Side.None;

        cameraController.ScrollBounds = v;
    }
}
