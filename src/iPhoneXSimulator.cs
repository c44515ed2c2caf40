using UnityEngine;

// Simulate iPhone's notch
public class iPhoneXSimulator : MonoBehaviour
{
    public GameObject top; // Prefab for top boundary (in gameplay scene)
    public GameObject bottom; // Prefab for bottom boundary (in gameplay scene)

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
