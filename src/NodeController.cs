/*
 * Moves its object along a spline from its current position, through the intermediate transforms
 * that a TransformNode supplies, to a selected node. Segment times come from distance divided by
 * speed, scaled per node by an optional SplineNodeInfo. A selection made during movement is
 * queued, and Update starts it when the spline finishes. When idle with no current node, Update
 * either reselects the default node (loop) or drifts forward (continueAfterLastNode). A sine
 * bounce is added to the local height on every moving frame.
 */
using UnityEngine;

public class NodeController : SelriRixBehavior
{	
	public TransformNode m_defaultNode;		// If we have no input then move here
	public TransformNode m_startingPos;		// Snap to the start if asked
	
	public float m_movementSpeed;
	
	public float m_walkBounceFrequency = 0.0f;
	public float m_walkBounceMagnitude = 0.0f;
	
	public bool m_loop = false;
	public bool m_continueAfterLastNode = false;
	public bool m_snapToStart = false;
	public bool m_useRotationOfWaypoints = false;
	
    private bool m_movementAllowed = true;
	
	private TransformNode m_currentNode = null;
	
	private bool m_movementInProgress = false;
	
	private TransformNode m_queuedNode = null;
	
	private bool m_reachedFirstHalf = false;
	
	private Spline m_spline = new Spline();
	
	private bool m_collided = false;
	private float m_hitTimer = 0.0f;
	
	

	// Use this for initialization
	public void Start()
	{
		// Snapping runs before the default node is selected, so the first spline starts at the
		// starting position.
		if(m_snapToStart && m_startingPos)
		{
			transform.position = m_startingPos.transform.position;
			if(m_useRotationOfWaypoints)
			{
				transform.rotation = m_startingPos.transform.rotation;
			}
		}
		
		if(m_defaultNode)
		{
			SelectNode(m_defaultNode);
		}
	}
	
	public void SelectNode(TransformNode node)
	{
        Logger.Log("Selected mode " + this.gameObject.name + " / " + node.name);
		// Selecting the current node does nothing. During movement, only the latest request is
		// kept in the queue.
		if( !m_movementInProgress && m_currentNode != node )
		{
			if(m_currentNode)
			{
				m_currentNode.Deselect();
			}
			
			Transform[] optionalNodes = null;
			// The way is asked of the node we are at (the node itself when there is none). A failed
			// lookup leaves the old node current and selected, and no movement starts.
			bool found = (m_currentNode ? m_currentNode : node).TryGetSplineNodes( node, out optionalNodes, 1 );
			
			if(found)
			{
                Logger.Log("set up movement spline " + node.name);
				// The spline starts from the object's present transform, so a path can begin
				// mid-route.
				SetupMovementSpline(m_spline, transform, node.transform, optionalNodes, m_movementSpeed);
				
				Spline.RotationMode mode;
				if(m_useRotationOfWaypoints)
				{
					mode = Spline.RotationMode.InterpolateToTarget;
				}
				else
				{
					mode = Spline.RotationMode.LookAtTarget;
				}
				
				m_currentNode = node;
				
				m_movementInProgress = true;
				m_spline.StartInterpolation(mode, Spline.WrapMode.Once);
			}
			else
			{
				Logger.Error("The node '" + m_currentNode.gameObject.name + "' is not linked to node '" + node.gameObject.name + "'");
			}
			
			m_currentNode.Select();
		}
		else if( m_movementInProgress && m_currentNode != node )
		{
			// Got requested but we can't go just yet.

			m_queuedNode = node;
		}
	}
	
	public static void SetupSpline(Spline spline, Transform source, Transform dest, Transform[] nodes)
	{
		spline.Reset();
		float totalTime = 1.0f;
		
		// Sort out the param for each node automatically
		float deltaTime = totalTime / ((nodes != null ? nodes.Length-1 : 0) + 2);
		
		// Starting pos
		spline.AddPoint(source.position, source.localRotation, 0.0f, new Vector2(0.0f, 1.0f), Spline.NodeOptions.None);
		for(int i = 0; nodes != null && i < nodes.Length; ++ i)
		{
			spline.AddPoint(nodes[i].position, nodes[i].localRotation, deltaTime*(i+1), new Vector2(0.0f, 1.0f), Spline.NodeOptions.None);
		}
		
		// End node
		spline.AddPoint(dest.position, dest.localRotation, totalTime, new Vector2(0.0f, 1.0f), Spline.NodeOptions.None);
	}
	
	/// <summary>
	/// Times are distance divided by speed. For example, 4 units at speed 2 take 2 s, then 6 units
	/// to a dest whose multiplier is 0.5 (speed 1) take 6 s, for a return of 8. Unlike SetupSpline,
	/// nodes must not be null here.
	/// </summary>
	public float SetupMovementSpline(Spline spline, Transform source, Transform dest, Transform[] nodes, float movementSpeed)
	{
        Logger.Log("set up movement spline " + this.gameObject.name);
		spline.Reset();
		
		Vector2 tangents = new Vector2(0.0f, 1.0f);
		
		// Starting pos
		spline.AddPoint(source.position, source.localRotation, 0.0f, tangents, Spline.NodeOptions.None);
		
		// Go through all optional start nodes, and record the time (sort of treat it as a distance)
		Vector3 lastPosition = source.position;
		float durationSoFar = 0.0f;
		for(int i = 0; i < nodes.Length; ++ i)
		{
			float speedMultiplier = 1.0f;
			Spline.NodeOptions options = Spline.NodeOptions.None;
			ApplyOptions(nodes[i], out speedMultiplier, out options);
			
			float splineSeg = DurationFromDistance(lastPosition, nodes[i].position, movementSpeed*speedMultiplier);
			spline.AddPoint(nodes[i].position, nodes[i].localRotation, durationSoFar+splineSeg, tangents, options);
			durationSoFar += splineSeg;
			lastPosition = nodes[i].position;
		}
		
		// End node
		Spline.NodeOptions lastOpts = Spline.NodeOptions.None;
		float lastSpeed = 1.0f;
		// The destination's own SplineNodeInfo sets the speed of the final segment and the options
		// of the last point.
		ApplyOptions(dest, out lastSpeed, out lastOpts);
		
		float totalTime = durationSoFar + DurationFromDistance(lastPosition, dest.position, movementSpeed*lastSpeed);
		
		spline.AddPoint(dest.position, dest.localRotation, totalTime, tangents, lastOpts);
		
		return totalTime;
	}
	
	private void ApplyOptions(Transform node, out float speedMultiplier, out Spline.NodeOptions options)
	{
		SplineNodeInfo info = node.gameObject.GetComponent<SplineNodeInfo>();
		speedMultiplier = 1.0f;
		options = Spline.NodeOptions.None;
		if(info != null)
		{
			speedMultiplier = info.SpeedMultiplier;
			if(info.InheritRotation)
			{
				options |= Spline.NodeOptions.InheritRotation;
			}
		}
	}
	
	private float DurationFromDistance(Vector3 lastPosition, Vector3 currentPosition, float movementSpeed)
	{
		Vector3 distVec = currentPosition-lastPosition;
		float dist = distVec.magnitude;
		// A zero speed divides to infinity, so every point after it gets an infinite time.
		float time = dist / movementSpeed;
		return time;
	}
	
    public bool MovementAllowed
    {
        get { return m_movementAllowed; }
        set { m_movementAllowed = value; }
    }
	
	/// <summary>
	/// Clears the current node and movement flag but leaves any queued node in place.
	/// </summary>
	public void AdbandonCurrentSpline()
	{
		m_currentNode = null;
		m_movementInProgress = false;
	}
	
	private void Update()
	{
        MovementAllowed = !m_collided;
		
		if(m_movementInProgress)
		{
            if( m_movementAllowed )
            {
    			// Sample returns false once the spline has been fully traversed, which ends
    			// movement on this frame.
    			m_movementInProgress = m_spline.Sample(transform, Time.deltaTime);
				

				Vector3 local = transform.localPosition;
				// The bounce is added after sampling each frame, so it offsets the height the
				// spline just set.
				local.y += Mathf.Sin(Time.time * m_walkBounceFrequency) * m_walkBounceMagnitude;
				transform.localPosition = local;
				
                if( !m_movementInProgress )
                {
                    // If we got requested while we were moving, just go ahead and do the next thing!
                    if( m_queuedNode != null )
                    {
                        SelectNode(m_queuedNode);
                        m_queuedNode = null;
                    }
                    else
                    {
                        m_currentNode = null;
                    }
                }
            }
		}
		else if( m_currentNode == null )
		{
			// With loop on, the default node is reselected on the first idle frame after arrival,
			// restarting the route.
			if(m_loop)
			{
				SelectNode(m_defaultNode);
			}
			
			if(m_continueAfterLastNode)
			{
				transform.position += transform.forward * (m_movementSpeed * Time.deltaTime);
			}
		}
		
		Debug.DrawLine(transform.position, transform.position + (transform.forward * 2.0f), Color.green);
	}
	
	private void OnTriggerEnter(Collider other) 
	{
	}
	
	private void ObjDestroyed()
	{
		m_collided = false;
	}
}
