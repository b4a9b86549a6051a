/*
 * Destroys its own GameObject one second after it starts.
 */
using UnityEngine;

public class ItemEffect : MonoBehaviour
{
    void Start()
    {
        Invoke("remove", 1f);
    }

    void remove()
    {
        Destroy(gameObject);
    }
}
