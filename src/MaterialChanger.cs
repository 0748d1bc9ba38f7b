/*
 * On Awake, asks the MaterialManager singleton to convert the scene's FBX element renderers.
 */
using UnityEngine;

public class MaterialChanger : MonoBehaviour
{

    void Awake()
    {
        MaterialManager.Instance.ConvertMaterials();
    }
}
