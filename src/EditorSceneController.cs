/*
 * Exposes an input file name field that can be set in the inspector.
 */
using UnityEngine;

public class EditorSceneController : MonoBehaviour {

    public string inputFileName;
}
