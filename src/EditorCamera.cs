/*
 * Exists only in edit mode; entering play mode destroys its GameObject.
 */
using UnityEngine;

[ExecuteInEditMode]
public class EditorCamera : MonoBehaviour
{
    void Awake()
    {
        if(Application.isPlaying)
        {
            Debug.LogWarning("Destroy EditorCamera");
            Destroy(gameObject);
        }
    }
}
