/*
 * Keeps its game object alive when later scenes are loaded.
 */
using UnityEngine;

public class DDOL : MonoBehaviour
{
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
