using UnityEngine;

public class test : MonoBehaviour
{
    public GameObject CAr;

    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any Inspector value; null when no active object has tag AI.
        CAr = GameObject.FindWithTag("AI");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void StartCar()
    {
        CAr.GetComponent<RCC_AICarController>().enabled = true;
    }
}
