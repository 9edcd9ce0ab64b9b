using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // After a fixed 10 s of scaled time, GamePlay1 loads asynchronously.
        Invoke("waitloading", 10f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void waitloading()
    {
        SceneManager.LoadSceneAsync("GamePlay1");
    }
}
