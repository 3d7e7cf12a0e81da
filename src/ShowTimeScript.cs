using UnityEngine;

public class ShowTimeScript : MonoBehaviour
{
    private float time;
    // Start is called before the first frame update
    void Start()
    {
        time = 0;
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        if (time >=2)
        {
            gameObject.SetActive(false);
            time = 0;
        }
    }
}
