/*
 * Rotates the object about a fixed pivot while a finger drags, turning the drag's distance from
 * the touch start into an angle within the min and max angles. Update picks the first pressed,
 * moving touch that did not start in a UI region, calls DragStart if no drag is active, and then
 * calls Drag. The drag ends when that finger is no longer pressed. With a positive gravity
 * acceleration, the angle falls back toward the min while the object is not dragged. Coming within
 * a tolerance of the target angle can lock the rotation there.
 */
using UnityEngine;

public class DragRotate : SelriRixBehavior
{
	public float m_minAngle = 0f;
	public float m_maxAngle;
	public Axis m_useAxis;
	public Vector3 m_axis;
	public Vector3 m_rotationPoint;
	public Vector2 m_maxDisplacementSizeInches;
	public float m_targetAngle = 0f;
	public bool m_lockAtTarget = false;
	public GameObject m_invokeOnTargetReached;
	public float m_gravityAcceleration = 0;
	public bool m_loop = false;
	public bool m_reverseDirection;
	public float m_setStartAngle;
	public Vector2 m_manipulateCursorOffset;
	
	
	/// <summary>
	/// Drag length in pixels that maps to the full angle range: the inch size times the screen DPI.
	/// </summary>
	private Vector2 m_maxDisplacementPixels;
	private float m_maxDisplacementLength;
	/// <summary>
	/// This range is signed, so swapping min and max flips the drag direction, while the real min
	/// and max hold the sorted pair for clamping.
	/// </summary>
	private float m_angleRange;
	private float m_startAngle;
	private float m_realMinAngle;
	private float m_realMaxAngle;
	private bool m_targetReached = false;
	private bool m_startedAtTarget = false;
	private Vector3 m_realRotationPoint;
	
	private Quaternion m_initialRotation;
	private Vector3 m_initialPosition;
	private float m_angle;
	private bool m_dragging = false;
	private float m_velocity;
	
	/// <summary>
	/// The target counts as reached within one degree on either side.
	/// </summary>
	private static readonly float TARGET_ANGLE_ERROR_DEGREES = 1f;
	
	private TouchInput.TouchRecord m_lastFinger;
			
	public float Angle 
	{ 
		get { return m_angle; }
	}
	
	public float MinAngle
	{
		get { return m_minAngle; }
	}
	
	public float MaxAngle
	{
		get { return m_maxAngle; }
	}
	
	public Vector3 InitialPosition
	{
		get { return m_initialPosition; }
	}

	public Quaternion InitialRotation
	{
		get { return m_initialRotation; }
	}
	
	public Vector3 RotationPoint
	{
		get { return m_realRotationPoint; }
	}
	
	public void DragStart(TouchInput.TouchRecord touch)
	{
		m_dragging = false;
		m_startAngle = m_angle;
		m_startedAtTarget = m_targetReached;
		m_dragging = true;
		m_velocity = 0;
	}

    public void Drag(TouchInput.TouchRecord touch)
    {
		if (!m_lockAtTarget || !m_targetReached)
		{
		    if (m_dragging)
		    {
				m_angle = 0;
			    float angle = 0f;
				
				Vector2 displacement = touch.position - touch.startPosition;
				if (!m_loop)
				{
					displacement = (Vector2) MathfxExt.ClampVector(displacement, -m_maxDisplacementPixels, m_maxDisplacementPixels);
				}
				
		    	Vector3 displacementRatio = displacement / m_maxDisplacementLength;
				// The size of the angle comes from the displacement ratio, and its sign from the
				// drag pointing along or against the max displacement. Example: 2 inches at 100
				// DPI is 200 px, so a 100 px drag with a range of 90 gives 45 degrees. A
				// perpendicular drag gets sign +1.
				angle = m_angleRange * displacementRatio.magnitude * Mathf.Sign(Vector3.Dot(displacement, m_maxDisplacementPixels));
				if (m_reverseDirection)
				{
					angle *= -1;
				}
				
				if (!m_loop)
				{
					m_angle = Mathf.Clamp(m_startAngle + angle, m_realMinAngle, m_realMaxAngle);
				}
				else
				{
					m_angle = m_startAngle + angle;
					
					// Loop mode wraps an overshoot once to the other end, so with 0 and 360, an
					// angle of 370 becomes 10.
					if (m_angle < m_realMinAngle)
					{
						m_angle = m_realMaxAngle - (m_realMinAngle - m_angle); 
					}
					if (m_angle > m_realMaxAngle)
					{
						m_angle = m_realMinAngle + (m_angle - m_realMaxAngle);
					}
				}
				// Resetting to the initial local pose first makes m_angle absolute, so rotations
				// never pile up from frame to frame.
				transform.localPosition = m_initialPosition;
				transform.localRotation = m_initialRotation;
				transform.RotateAround(m_realRotationPoint, m_axis, m_angle);
				
				if (Mathf.Abs(m_angle - m_targetAngle) < TARGET_ANGLE_ERROR_DEGREES)
				{
					m_targetReached = true;
					// Locking snaps the transform exactly to m_targetAngle, while m_angle keeps
					// the dragged value within the tolerance.
					if (m_lockAtTarget)
					{
						transform.localPosition = m_initialPosition;
						transform.localRotation = m_initialRotation;
						transform.RotateAround(m_realRotationPoint, m_axis, m_targetAngle);
					}
				}
				else
				{
					m_targetReached = false;
				}
		    }
		}
    }

		
	// Use this for initialization
	void Start ()
	{
		// Uses 72 when the platform reports no DPI.
		float dpi = Screen.dpi > 0 ? Screen.dpi : 72;
		m_maxDisplacementPixels = m_maxDisplacementSizeInches * dpi; 
		m_maxDisplacementLength = m_maxDisplacementPixels.magnitude;
		CalculateMinMaxAngle();
		
		// The pivot is a world-space point computed once here, and RotateAround uses it on every
		// frame.
		m_realRotationPoint = transform.position + m_rotationPoint;
		
		m_initialPosition = transform.localPosition;
		m_initialRotation = transform.localRotation;
		
		// The axis is read from the transform's world directions once at Start; Custom keeps the
		// vector set in the inspector.
		if (m_useAxis != Axis.Custom)
		{
			if (m_useAxis == Axis.Forward)		m_axis = transform.forward;
			else if (m_useAxis == Axis.Right)	m_axis = transform.right;
			else if (m_useAxis == Axis.Up)		m_axis = transform.up;
			else if (m_useAxis == Axis.Backward)m_axis = -transform.forward;
			else if (m_useAxis == Axis.Left)	m_axis = -transform.right;
			else if (m_useAxis == Axis.Down)	m_axis = -transform.up;
		}

		// The initial pose was captured before this rotation, so later rotations are still
		// measured from the unrotated pose.
		if (m_setStartAngle != 0f)
		{
			transform.RotateAround(m_realRotationPoint, m_axis, m_setStartAngle);
			m_angle = m_setStartAngle;
		}
	}	
		
	private void CalculateMinMaxAngle()
	{
		m_realMinAngle = Mathf.Min(m_minAngle, m_maxAngle);
		m_realMaxAngle = Mathf.Max(m_minAngle, m_maxAngle);
		m_angleRange = m_maxAngle - m_minAngle;
	}
	
	// Update is called once per frame
	void Update ()
	{
		bool clickedGlobal = false;
		TouchInput touchInput = Singleton<TouchInput>.Instance;
	
		if (touchInput)
		{
			int count = touchInput.TouchCount();
			for (int i = 0; i < count; i++)
			{
				TouchInput.TouchRecord touch = touchInput.GetTouch(i);
				if (TouchInput.TouchPressed(touch) && touch.phase == TouchPhase.Moved && !touch.startedInUIRegion)
				{
					if (!m_dragging) 
					{
						DragStart(touch);
					}
					Drag(touch);
					m_lastFinger = touch;
					clickedGlobal = true;
					break;
				}
			}
		}
		
		// A finger that is held but not moving keeps the drag active without rotating the object.
		if (!clickedGlobal && m_lastFinger != null && !TouchInput.TouchPressed(m_lastFinger))
		{
			m_lastFinger = null;
			m_dragging = false;
		}
		
		//If we're not touching the screen and there's accel force, move us.
		if (!m_dragging && m_gravityAcceleration != 0 && !Mathf.Approximately(m_angle, m_realMinAngle))
		{
			if (!m_lockAtTarget || !m_targetReached)
			{
				// Velocity builds up across frames and is reset only by DragStart. The clamp and
				// the Approximately check stop the motion at the min.
				m_velocity += m_gravityAcceleration * Time.deltaTime;
				m_angle = Mathf.Clamp(m_angle - m_velocity * Time.deltaTime, m_realMinAngle, m_realMaxAngle);
				transform.localPosition = m_initialPosition;
				transform.localRotation = m_initialRotation;
				transform.RotateAround(m_realRotationPoint, m_axis, m_angle);
			}
		}
	}		
	
	public enum Axis { Custom, Forward, Right, Up, Backward, Left, Down }
}
