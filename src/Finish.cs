/*
 * Tells the level controller the section is done the first time a Car-layer collider enters this
 * trigger.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    bool isFinished = false;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == (int)ELayers.Car && !isFinished)
        {
            isFinished = true;
            LevelController.Instance.SectionFinished();
        }
    }
}
