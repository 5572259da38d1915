/*
 * Turns this object to face m_TargetOffset each frame, even in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraTarget : MonoBehaviour
{
	public Transform m_TargetOffset;	
	
	void LateUpdate ()
    {
		transform.LookAt(m_TargetOffset);
	}
}
