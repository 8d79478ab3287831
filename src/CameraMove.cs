using UnityEngine;

/// <summary>
/// Follows Target from behind (-z) and above, looking at Target plus TargetOffset.
/// </summary>
public class CameraMove : MonoBehaviour
{
    public GameObject Target;
    public float Height = 1.2f;
    public float Distance = 3f;
    public Vector3 TargetOffset = Vector3.zero;

    void LateUpdate()
    {
        if (Target == null)
        {
            return;
        }
        Vector3 t_look = Target.transform.position + TargetOffset;
        transform.position = t_look + new Vector3(0f, Height, -Distance);
        transform.LookAt(t_look);
    }
}
