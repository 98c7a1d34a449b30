/*
 * Moves the object each frame on an ellipse around the unit direction of the camera tracker's sun
 * transform. The ellipse is twice as wide as it is tall, and the object turns to face back toward
 * its local origin.
 */
using UnityEngine;

public class RotatingSun : MonoBehaviour
{
    private Transform m_Transfrom;
    
    public float m_RotationSpeed = 0.01f;
    public float m_Radius = 0.5f;
    public float m_RotationAngle = 10;

    void Awake()
    {
        m_Transfrom = transform;
        // Overrides any inspector value with a random starting angle between 0 and 2π radians.
        m_RotationAngle = Random.value * 2 * Mathf.PI;
    }

	void Update ()
    {
        if (CameraTracker.m_CameraTrm != null)
        {
            Transform t = CameraTracker.m_TransformForSun;
            m_RotationAngle += m_RotationSpeed * Time.deltaTime;
            m_Transfrom.localPosition = t.position.normalized  + t.right * 2 * m_Radius * Mathf.Cos(m_RotationAngle) + t.up * m_Radius *  Mathf.Sin(m_RotationAngle);
            m_Transfrom.localRotation = Quaternion.LookRotation(- m_Transfrom.localPosition.normalized);
        }
	}
}
