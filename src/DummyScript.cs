/*
 * On every physics step, destroys all children of this object.
 */
using UnityEngine;

public class DummyScript : MonoBehaviour
{
    private void FixedUpdate()
    {
        if (transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount and the indexes stay
            // stable during this loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }
}
