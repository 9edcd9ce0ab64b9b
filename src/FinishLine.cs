using UnityEngine;

/// <summary>
/// The finish-line trigger. GameManager runs the finish flow while Finished is set.
/// </summary>
public class FinishLine : MonoBehaviour
{
    public static bool Finished;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Finished = true;
        }
    }
}
