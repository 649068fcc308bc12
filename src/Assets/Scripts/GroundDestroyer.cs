using UnityEngine;

public class GroundDestroyer : MonoBehaviour {
    [SerializeField]
    private GameObject camera;

    // Start is called before the first frame update
    private void Start()
    {
        camera = GameObject.Find("DestroyPoint");
    }

    // Update is called once per frame
    private void Update()
    {
        if (transform.position.x < camera.transform.position.x)
        {
            gameObject.SetActive(false);
        }
    }
}
