/*
 * Holds every registered scene element and forwards each GameTimer step to its HandleOnStep, and
 * calls Unhandle on all of them at game over. A level unload replaces the list with an empty one.
 * Elements stay in the list after Unhandle and ignore later steps through their own unhandled
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneElementsEventsController : MonoBehaviour
{
    private static SceneElementsEventsController instance;
    List<SceneElementBase> sceneElementTab;

    void Awake()
    {
        if (sceneElementTab == null)
        {
            InitializeLists();
        }
    }


    void Start()
    {
        GameTimer.Instance.OnStep += HandleOnStep;
        GameManager.Instance.OnGameOver += HandleGameOver;
        LevelManager.Instance.OnLevelUnload += InitializeLists;
    }

    void InitializeLists()
    {
        sceneElementTab = new List<SceneElementBase>();
    }

    public void AddElement(SceneElementBase element)
    {
        // The list is created on demand in case an element registers before Awake has run.
        if(sceneElementTab == null)
        {
            sceneElementTab = new List<SceneElementBase>();
        }
        sceneElementTab.Add(element);
    }

    void HandleOnStep(int stepNo)
    {
        // Each step reaches every registered element in the order they registered.
        for (int i = 0; i < sceneElementTab.Count; i++)
        {
            sceneElementTab[i].HandleOnStep(stepNo);
        }
    }

    void HandleGameOver()
    {
        for (int i = 0; i < sceneElementTab.Count; i++)
        {
            sceneElementTab[i].Unhandle();
        }
    }


    public static SceneElementsEventsController Instance
    {
        get
        {
            if (instance == null)
            {
                // Found lazily in the scene; returns null when none exists.
                instance = FindObjectOfType(typeof(SceneElementsEventsController)) as SceneElementsEventsController;
                if (instance == null)
                    return null;
            }
            return instance;
        }
    }
}
