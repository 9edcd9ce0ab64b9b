using UnityEngine;

/// <summary>
/// On each chain link of the tow rope: a broken joint counts in the scene's GameManager.
/// </summary>
public class BreakRope : MonoBehaviour
{
    void OnJointBreak(float breakForce)
    {
        FindObjectOfType<GameManager>().RopeBreak++;
    }
}
