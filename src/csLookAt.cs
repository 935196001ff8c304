/*
 * Each frame places the object height units from its start point toward the camera and copies the
 * camera's rotation, defaulting to csBoard.ViewCam.
 */
using UnityEngine;

public class csLookAt : MonoBehaviour
{
    public Camera lookCam;
    public float height;
    private Vector3 org;

	void Start()
    {
        org = transform.position;
        if (lookCam == null) lookCam = csBoard.ViewCam;
	}
	
	void Update()
    {
        Vector3 normal = (lookCam.transform.position - org);
        transform.position = org + normal.normalized * height;
        transform.eulerAngles = lookCam.transform.eulerAngles;
	}
}
