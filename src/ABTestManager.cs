/*
 * Assigns the player to one of two game design variants and keeps that choice in persistent prefs
 * through GameDataManager. The Instance getter finds or creates the single component and runs
 * Init, which reads the stored value, draws and saves a random 0 or 1 when none exists, and builds
 * gameStyleTestAB from it. Players on their first launch after an update get the stored value -2,
 * which switches the test off.
 */
using UnityEngine;

using PM;
using PM.Utils;

public class ABTestManager : MonoBehaviour
{
    [System.Serializable]
    public class ABTest
    {
        public string name = string.Empty;
        public string variantNameA = string.Empty;
        public string variantNameB = string.Empty;
        public int value = -1;         //variant's value: 0 == A, 1 == B

        public ABTest (string _name, string _variantNameA, string _variantNameB, int _value)
        {
            this.name = _name;
            this.variantNameA = _variantNameA;
            this.variantNameB = _variantNameB;
            this.value = _value;
        }
    }

    static private ABTestManager  instance = null;

    public int editorGameDesignTestValue;

    public ABTest gameStyleTestAB;
    
    public bool bypasABTest = false;
    
    /// <summary>
    /// Resolves lazily: an existing scene component is preferred, a new GameObject is created only
    /// if none is found, and Init runs whenever the cached reference was null.
    /// </summary>
    public static ABTestManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (ABTestManager) FindObjectOfType(typeof(ABTestManager));
                if (instance == null)
                {
                    var newGO = new GameObject("ABTestManager", typeof(ABTestManager));
                    instance = newGO.GetComponent<ABTestManager>();
                }
                instance.Init();
            }
            return instance;
        }
    }
    
    public void Init()
    {
        if (GameDataManager.GetApplicationLaunchType == GameDataManager.ApplicationLaunchType.firstLaunchAfterUpdate)
        {
            Debug.Log("[GalmeLor] GetApplicationLaunchType==firstLaunchAfterUpdate");
            // Overwrites any earlier assignment, so players who arrived through an update stay out
            // of the test on every later launch too.
            GameDataManager.SetInt(GameDataManager.PrefsType.ABGameDesignTest, -2);
        }
        
        // -1 is the default and means that no assignment has been stored yet.
        int gameDesignTestValue = GameDataManager.GetInt(GameDataManager.PrefsType.ABGameDesignTest, -1);
        
        if (gameDesignTestValue == -2)
        {
            bypasABTest = true;
            Debug.LogError("[GalmeLor] bypasABTest = " + bypasABTest);
            
            gameStyleTestAB = new ABTest("AB game design test", "update", "update", -2);
            return;
        }
        
        if (gameDesignTestValue == -1)
        {
            // The integer overload of Random.Range excludes its upper bound, so this yields 0 or
            // 1.
            gameDesignTestValue = Random.Range(0, 2);
            GameDataManager.SetInt(GameDataManager.PrefsType.ABGameDesignTest, gameDesignTestValue);
        }
        
        Debug.Log("[GalmeLor] ABTestManager: Init: gameDesignTestValue = " + gameDesignTestValue);
        
        gameStyleTestAB = new ABTest("AB game design test", "new design", "simple design", gameDesignTestValue);
    }
}
