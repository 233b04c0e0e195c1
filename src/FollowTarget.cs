/*
 * Each frame this copies m_obj's position, plus offsets, onto this object in one of three modes.
 * m_panOnly follows z only, m_followx follows x only, and otherwise all three axes follow. Nothing
 * moves while m_obj is null. SetTarget toggles: passing the current target clears it and puts the
 * object back at its Start position.
 */
using UnityEngine;

public class FollowTarget : SelriRixBehavior
{
	public GameObject m_obj;
	public float m_offset;
	public float m_yOffset;
	public float m_zOffset;
	public bool m_panOnly;
	public bool m_followx;
	
	// Use this for initialization
	void Start ()
	{	
		defaultPos = transform.position;
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_panOnly && m_obj)
		{	
			transform.position = new Vector3(transform.position.x, transform.position.y, m_obj.transform.position.z + m_zOffset);
		}
		
		else if (m_obj && m_followx)
		{
			transform.position = new Vector3(m_obj.transform.position.x + m_offset, transform.position.y,transform.position.z);
		}

		else if (m_obj)
		{
			transform.position = new Vector3(m_obj.transform.position.x + m_offset, m_obj.transform.position.y + m_yOffset,
				m_obj.transform.position.z + m_zOffset);
		}
	}

	void SetTarget (GameObject targ)
	{
		if (m_obj != targ)
		{
			m_obj = targ;
		}

		else
		{
			m_obj = null;
			transform.position = defaultPos;
		}
	}

	private Vector3 defaultPos;

}
